/*
 * Holds a table of named single-character strings that other code uses as icon text. ModelUtil,
 * for example, hands out Check, ExclamationTriangle and TruckLoading as delivery status icons, and
 * views show whichever string they are given. Callers refer to the static fields by name and never
 * need an instance. Because the fields are static readonly rather than const, callers read their
 * values at run time and do not copy them into their own assemblies at compile time.
 */
namespace com.draravo.mobile.gastracker.Util
{
    /// <summary>
    /// Only static fields carry data here, so an instance made with the empty constructor holds
    /// nothing.
    /// </summary>
    public class FontAwesome
    {
        public FontAwesome()
        {
        }

        public static readonly string AngleDown = "\uf107";
        public static readonly string AngleLeft = "\uf104";
        public static readonly string AngleRight = "\uf105";
        public static readonly string AngleUp = "\uf106";
        public static readonly string Atom = "\uf5d2";
        public static readonly string Bars = "\uf0c9";
        public static readonly string Calendar = "\uf073";
        public static readonly string Check = "\uf00c";
        public static readonly string Clipboard = "\uf328";
        public static readonly string Cog = "\uf013";
        public static readonly string Compass = "\uf14e";
        public static readonly string Exclamation = "\uf12a";
        public static readonly string ExclamationTriangle = "\uf071";
        public static readonly string FileAlt = "\uf15c";
        public static readonly string FileSignature = "\uf573";
        public static readonly string Fingerprint = "\uf577";
        public static readonly string Home = "\uf015";
        public static readonly string IdBadge = "\uf2c1";
        public static readonly string Info = "\uf129";
        public static readonly string Landmark = "\uf66f";
        public static readonly string Link = "\uf0c1";
        public static readonly string ListAlt = "\uf022";
        public static readonly string Lock = "\uf023";
        public static readonly string Logout = "\uf2f5";
        public static readonly string MapMarked = "\uf59f";
        public static readonly string MapMarkedAlt = "\uf5a0";
        public static readonly string MapMarkerAlt = "\uf3c5";
        public static readonly string Search = "\uf002";
        public static readonly string TimesCircle = "\uf057";
        public static readonly string Trash = "\uf1f8";
        public static readonly string Truck = "\uf0d1";
        public static readonly string TruckLoading = "\uf4de";
        public static readonly string User = "\uf007";
    }
}

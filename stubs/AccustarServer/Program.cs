// A small working replacement for the delivery web service that the app's AccustarClientService
// calls: sign-in and tokens, accounts, linked customers, order history, order lines, locations
// and delivery documents, on data that it loads at start from data.json (days counted from
// today). Changes live in memory. It listens where GASTRACKER_WEBSERVICE_URL points
// (http://localhost:5080 by default); AccessTokenSeconds sets the access token's lifetime.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;

AccustarServer.Build(args).Run();

public static class AccustarServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(builder.Configuration["Urls"] ?? Environment.GetEnvironmentVariable("GASTRACKER_WEBSERVICE_URL") ?? "http://localhost:5080");
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "data.json"),
            TimeSpan.FromSeconds(builder.Configuration.GetValue("AccessTokenSeconds", 1800)));
        builder.Services.AddSingleton(store);

        var app = builder.Build();
        app.Use(async (context, next) =>
        {
            // Everything but sign-in, refresh, register and forgot password wants a valid bearer token.
            var path = context.Request.Path.Value ?? string.Empty;
            bool open = path.StartsWith("/api/token", StringComparison.OrdinalIgnoreCase) || path.StartsWith("/api/account", StringComparison.OrdinalIgnoreCase);
            string header = context.Request.Headers.Authorization.ToString();
            var user = header.StartsWith("Bearer ") ? store.UserOfAccessToken(header.Substring(7).Trim()) : null;
            if (!open && user == null)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                await context.Response.WriteAsync("A valid access token is required");
                return;
            }
            context.Items["user"] = user;
            await next();
        });

        static User Me(HttpContext context) => (User)context.Items["user"];

        app.MapPost("/api/token", (Credentials body) =>
        {
            var user = store.FindUser(body.Email);
            if (user == null) return Results.NotFound("Unknown user");
            if (user.Password != body.Password) return Results.Unauthorized();
            return Results.Ok(store.IssueTokens(user));
        });

        app.MapPost("/api/token/refresh", (RefreshBody body) =>
        {
            var tokens = store.Refresh(body.RefreshToken);
            return tokens == null ? Results.Unauthorized() : Results.Ok(tokens);
        });

        app.MapPost("/api/account/register", (Registration body) =>
        {
            if (string.IsNullOrWhiteSpace(body.Email) || string.IsNullOrEmpty(body.Password))
                return Results.BadRequest("Email and password are required");
            var user = store.Register(body);
            return user == null ? Results.Conflict("That email is already registered") : Results.Ok(store.IssueTokens(user));
        });

        app.MapPost("/api/account/forgotpassword", (Credentials body) =>
        {
            var user = store.FindUser(body.Email);
            if (user == null) return Results.NotFound("Unknown user");
            store.SendMail(user.Email, "Reset your password", $"Hello {user.FirstName}, follow the link in this mail to choose a new password.");
            return Results.Ok();
        });

        app.MapGet("/api/users/{userId}/customers", (string userId, HttpContext context) =>
            userId != Me(context).UserId ? Results.StatusCode(StatusCodes.Status403Forbidden) : Results.Ok(store.CustomersOf(Me(context))));

        app.MapPost("/api/users/{userId}/customers", (string userId, LinkBody body, HttpContext context) =>
        {
            var user = Me(context);
            if (userId != user.UserId) return Results.StatusCode(StatusCodes.Status403Forbidden);
            if (user.Customers.Contains(body.CustomerNumber)) return Results.Conflict("That customer is already linked");
            var linked = store.Link(user, body.OrderNumber, body.CustomerNumber);
            return linked == null ? Results.NotFound("No such order for that customer") : Results.Ok(linked);
        });

        app.MapDelete("/api/users/{userId}/customers/{customerNumber}", (string userId, string customerNumber, HttpContext context) =>
        {
            var user = Me(context);
            if (userId != user.UserId) return Results.StatusCode(StatusCodes.Status403Forbidden);
            lock (user) { return user.Customers.Remove(customerNumber) ? Results.NoContent() : Results.NotFound("That customer is not linked"); }
        });

        app.MapGet("/api/orders/{historyType}", (string historyType, int? page, int? itemsPerPage, HttpContext context) =>
        {
            if (!string.Equals(historyType, "Latest", StringComparison.OrdinalIgnoreCase)) return Results.BadRequest("Unknown history type");
            var query = context.Request.Query;
            var orders = store.OrdersOf(Me(context))
                .Where(o => query.Keys.Where(k => k != "page" && k != "itemsPerPage").All(k => Filter.Matches(o, k, query[k].ToString())))
                .OrderByDescending(o => o.DeliveryDay).ThenByDescending(o => o.PddsOrderId)
                .Skip((Math.Max(page ?? 1, 1) - 1) * (itemsPerPage ?? 25)).Take(itemsPerPage ?? 25)
                .Select(store.History).ToList();
            return Results.Ok(orders);
        });

        app.MapGet("/api/orders/{orderId:long}/details", (long orderId, HttpContext context) =>
        {
            var order = store.OrdersOf(Me(context)).FirstOrDefault(o => o.PddsOrderId == orderId);
            return order == null ? Results.NotFound("No such order") : Results.Ok(order.Lines);
        });

        app.MapGet("/api/locations", (int depotId, string routeNumber, DateTime routeDate, string customerNumber, HttpContext context) =>
        {
            if (!Me(context).Customers.Contains(customerNumber)) return Results.NotFound("That customer is not linked");
            return Results.Ok(store.Location(depotId, routeNumber, routeDate, customerNumber));
        });

        app.MapGet("/api/documents/{printId:int}", (int printId, HttpContext context) =>
        {
            var order = store.OrdersOf(Me(context)).FirstOrDefault(o => o.PrintId == printId);
            return order == null ? Results.NotFound("No such document") : Results.File(store.Document(order), "application/pdf", $"delivery-{order.PDDSOrderNumber}.pdf");
        });

        app.MapPost("/api/documents/{printId:int}/email", (int printId, HttpContext context) =>
        {
            var user = Me(context);
            var order = store.OrdersOf(user).FirstOrDefault(o => o.PrintId == printId);
            if (order == null) return Results.NotFound("No such document");
            store.SendMail(user.Email, $"Delivery document of order {order.PDDSOrderNumber}", $"Your signed delivery document: /api/documents/{printId}");
            return Results.Ok();
        });

        return app;
    }
}

public record Credentials(string Email, string Password);
public record RefreshBody(string AccessToken, string RefreshToken);
public record Registration(string Email, string Password, string FirstName, string LastName, string Company);
public record LinkBody(string OrderNumber, string CustomerNumber);

public class User
{
    public string UserId { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Company { get; set; }
    public List<string> Customers { get; set; } = new();
}

public class Customer
{
    public string CustomerNumber { get; set; }
    public string CustomerName { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string ZipCode { get; set; }
    public string Country { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
}

public class OrderLine
{
    public int LineNumber { get; set; }
    public decimal Quantity { get; set; }
    public string ItemNumber { get; set; }
    public string ItemDescription { get; set; }
}

public class Order
{
    public long PddsOrderId { get; set; }
    public string PDDSOrderNumber { get; set; }
    public string CustomerNumber { get; set; }
    public int DeliveryDay { get; set; }
    public int? ShipDay { get; set; }
    public int? UnserviceReasonId { get; set; }
    public int? PrintId { get; set; }
    public int? LocationID { get; set; }
    public string RouteNumber { get; set; }
    public List<OrderLine> Lines { get; set; } = new();
}

public class Vehicle
{
    public int DepotId { get; set; }
    public string RouteNumber { get; set; }
    public int Day { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}

/// <summary>The filters of the order history: Name=value, Name=[gt:]value, Name=[null:].</summary>
public static class Filter
{
    public static bool Matches(Order order, string field, string expression)
    {
        string op = "eq", operand = expression;
        if (expression.StartsWith("[") && expression.Contains(":]"))
        {
            op = expression.Substring(1, expression.IndexOf(':') - 1).ToLowerInvariant();
            operand = expression.Substring(expression.IndexOf(":]") + 2);
        }
        if (op == "eq" && operand.Length == 0) return true;

        IComparable value = field.ToLowerInvariant() switch
        {
            "deliverydate" => Store.Day(order.DeliveryDay),
            "shipdate" => order.ShipDay.HasValue ? Store.Day(order.ShipDay.Value) : null,
            "unservicereasonid" => order.UnserviceReasonId,
            "customernumber" => order.CustomerNumber,
            "pddsordernumber" => order.PDDSOrderNumber,
            _ => throw new BadHttpRequestException($"Unknown filter {field}")
        };
        if (op == "null") return value == null;
        if (value == null) return false;

        IComparable wanted = value switch
        {
            DateTime => DateTime.ParseExact(operand, "yyyy-MM-dd", CultureInfo.InvariantCulture),
            int => int.Parse(operand, CultureInfo.InvariantCulture),
            _ => operand
        };
        int comparison = value.CompareTo(wanted);
        return op switch
        {
            "eq" => comparison == 0,
            "gt" => comparison > 0,
            "lt" => comparison < 0,
            _ => throw new BadHttpRequestException($"Unknown operator {op}")
        };
    }
}

public class Store
{
    public List<User> Users { get; set; } = new();
    public List<Customer> Customers { get; set; } = new();
    public List<Order> Orders { get; set; } = new();
    public List<Vehicle> Vehicles { get; set; } = new();

    private TimeSpan mAccessLifetime;
    private static readonly TimeSpan RefreshLifetime = TimeSpan.FromDays(14);
    private readonly ConcurrentDictionary<string, (User User, DateTime Expires)> mAccessTokens = new();
    private readonly ConcurrentDictionary<string, (User User, DateTime Expires)> mRefreshTokens = new();

    public static Store Load(string path, TimeSpan accessLifetime)
    {
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
        store.mAccessLifetime = accessLifetime;
        return store;
    }

    public static DateTime Day(int offset) => DateTime.SpecifyKind(DateTime.Today.AddDays(offset), DateTimeKind.Unspecified);

    public User FindUser(string email)
    {
        lock (Users) { return Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase)); }
    }

    public User UserOfAccessToken(string token) =>
        mAccessTokens.TryGetValue(token, out var entry) && entry.Expires > DateTime.UtcNow ? entry.User : null;

    public object IssueTokens(User user)
    {
        string access = NewToken(), refresh = NewToken();
        var accessExpires = DateTime.UtcNow.Add(mAccessLifetime);
        var refreshExpires = DateTime.UtcNow.Add(RefreshLifetime);
        mAccessTokens[access] = (user, accessExpires);
        mRefreshTokens[refresh] = (user, refreshExpires);
        return new { AccessToken = access, RefreshToken = refresh, AccessTokenExpiration = accessExpires, RefreshTokenExpiration = refreshExpires, user.UserId };
    }

    /// <summary>A valid refresh token is spent for a new pair; anything else gets nothing.</summary>
    public object Refresh(string refreshToken)
    {
        if (refreshToken == null || !mRefreshTokens.TryRemove(refreshToken, out var entry) || entry.Expires <= DateTime.UtcNow)
            return null;
        return IssueTokens(entry.User);
    }

    public User Register(Registration body)
    {
        lock (Users)
        {
            if (FindUser(body.Email) != null) return null;
            var user = new User { UserId = $"u-{RandomNumberGenerator.GetInt32(100000, 999999)}", Email = body.Email.Trim(), Password = body.Password,
                                  FirstName = body.FirstName, LastName = body.LastName, Company = body.Company };
            Users.Add(user);
            return user;
        }
    }

    /// <summary>The mails it would have sent.</summary>
    public ConcurrentQueue<string> Mails { get; } = new();

    public void SendMail(string to, string subject, string body)
    {
        string mail = $"[mail] To: {to} | Subject: {subject} | {body}";
        Mails.Enqueue(mail);
        Console.WriteLine(mail);
    }

    private object CustomerLink(User user, string customerNumber) =>
        new { user.UserId, CustomerNumber = customerNumber, Customers.First(c => c.CustomerNumber == customerNumber).CustomerName };

    public List<object> CustomersOf(User user)
    {
        lock (user) { return user.Customers.Select(c => CustomerLink(user, c)).ToList(); }
    }

    /// <summary>Links the customer only when it has an order of that number.</summary>
    public object Link(User user, string orderNumber, string customerNumber)
    {
        if (!Orders.Any(o => o.PDDSOrderNumber == orderNumber?.Trim() && o.CustomerNumber == customerNumber?.Trim()))
            return null;
        lock (user) { user.Customers.Add(customerNumber.Trim()); }
        return CustomerLink(user, customerNumber.Trim());
    }

    public IEnumerable<Order> OrdersOf(User user)
    {
        List<string> customers;
        lock (user) { customers = user.Customers.ToList(); }
        return Orders.Where(o => customers.Contains(o.CustomerNumber));
    }

    public object History(Order o) => new
    {
        o.PddsOrderId, o.PDDSOrderNumber, Customers.First(c => c.CustomerNumber == o.CustomerNumber).CustomerName, o.CustomerNumber,
        o.UnserviceReasonId, DeliveryDate = Day(o.DeliveryDay), ShipDate = o.ShipDay.HasValue ? Day(o.ShipDay.Value) : (DateTime?)null,
        o.PrintId, o.LocationID, o.RouteNumber
    };

    public object Location(int depotId, string routeNumber, DateTime routeDate, string customerNumber)
    {
        var c = Customers.First(x => x.CustomerNumber == customerNumber);
        int day = (routeDate.Date - DateTime.Today).Days;
        var v = Vehicles.FirstOrDefault(x => x.DepotId == depotId && x.RouteNumber == routeNumber && x.Day == day);
        return new
        {
            c.CustomerName, CustomerAddress = c.Address, CustomerCity = c.City, CustomerState = c.State, CustomerZipCode = c.ZipCode, CustomerCountry = c.Country,
            CustomerLatitude = c.Latitude, CustomerLongitude = c.Longitude, VehicleLatitude = v?.Latitude, VehicleLongitude = v?.Longitude
        };
    }

    /// <summary>A one-page PDF that shows the order and its lines.</summary>
    public byte[] Document(Order o)
    {
        var lines = new List<string>
        {
            $"Delivery document {o.PrintId}",
            $"Order {o.PDDSOrderNumber} - customer {o.CustomerNumber} {Customers.First(c => c.CustomerNumber == o.CustomerNumber).CustomerName}",
            $"Delivered {Day(o.DeliveryDay):D}, route {o.RouteNumber}",
        };
        lines.AddRange(o.Lines.OrderBy(l => l.LineNumber).Select(l => $"{l.LineNumber}. {l.Quantity} x {l.ItemNumber} {l.ItemDescription}"));
        lines.Add("Signed for on delivery.");
        return Pdf.OnePage(lines);
    }

    private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
}

public static class Pdf
{
    /// <summary>Writes the lines in Helvetica on one A4 page, with the cross-reference table a reader needs.</summary>
    public static byte[] OnePage(IEnumerable<string> lines)
    {
        string Escape(string s) => new string(s.Select(ch => ch < 128 ? ch : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        string text = "BT /F1 12 Tf 50 790 Td 16 TL\n" + string.Join("\n", lines.Select(l => $"({Escape(l)}) Tj T*")) + "\nET";
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
        };
        var pdf = new System.Text.StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return System.Text.Encoding.ASCII.GetBytes(pdf.ToString());
    }
}

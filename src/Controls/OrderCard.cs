/*
 * Shows one order-history entry as a card whose labels and icons are filled from bindable
 * properties. Assigning OrderHistoryItem copies the item's fields into separate bindable
 * properties. Each of those properties has a change callback that writes straight into a named
 * element from the XAML, such as lblOrderNumber or lblMapIcon. The constructor attaches tap
 * handlers to the signature, map and details icons. Each handler reads the matching command and
 * parameter at tap time, so a parent page can bind or replace commands at any point after
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Util;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace com.draravo.mobile.gastracker.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderCard : ContentView
    {
        /// <summary>
        /// Sets the whole card from one order. Its values reach the screen in two hops: this
        /// callback sets OrderNumber, CustomerName and the other display properties, and each of
        /// their callbacks then writes its own label.
        /// </summary>
        public static BindableProperty OrderHistoryItemProperty = BindableProperty.Create(
            nameof(OrderHistoryItem),
            typeof(UserOrderHistory),
            typeof(ContentView),
            null,
            BindingMode.OneWay,
            propertyChanged: (b, o, n) =>
            {
                // b is the card whose property changed and n is the new value. If the item is set
                // to null, the pattern test fails and nothing is cleared, so the card keeps the
                // previous order's text, icon visibility and command parameters.
                if (b is OrderCard ctrl && n is UserOrderHistory orderHistoryItem)
                {
                    ctrl.OrderNumber = orderHistoryItem.PDDSOrderNumber;
                    // A null name stays null through ?. and ends up as null label text. Any other
                    // name is lower-cased, so "ACME GAS" is shown as "acme gas".
                    ctrl.CustomerName = orderHistoryItem.CustomerName?.ToLower();
                    ctrl.CustomerNumber = orderHistoryItem.CustomerNumber;
                    ctrl.DeliveryStatusLine1 = orderHistoryItem.DeliveryStatusLine1;
                    ctrl.DeliveryStatusLine2 = orderHistoryItem.DeliveryStatusLine2;
                    ctrl.DeliveryStatusIcon = orderHistoryItem.DeliveryStatusIcon;
                    ctrl.DeliveryStatusIconColor = orderHistoryItem.DeliveryStatusIconColor;
                    // The signature icon is visible only when the order has a PrintId. An order
                    // with a null PrintId hides it, which overrides the default of true set on
                    // IsSignatureIconVisibleProperty.
                    ctrl.IsSignatureIconVisible = orderHistoryItem.PrintId.HasValue;

                    // All three parameters point to the same order object. Whichever icon is
                    // tapped, its command receives the full UserOrderHistory and not just one of
                    // its fields.
                    ctrl.ShowDetailsCommandParameter = orderHistoryItem;
                    ctrl.ShowMapCommandParameter = orderHistoryItem;
                    ctrl.ShowSignatureCommandParameter = orderHistoryItem;

                    // Map icon visibility comes straight from the item's IsMapIconVisible flag
                    // and is not derived here.
                    ctrl.IsMapIconVisible = orderHistoryItem.IsMapIconVisible;
                }
            });

        /// <summary>
        /// The setter returns early when == reports the value as unchanged, so SetValue and the
        /// fan-out callback are skipped. Because n is read through BindableProperty, a binding that
        /// sets the property directly still runs the callback.
        /// </summary>
        public UserOrderHistory OrderHistoryItem
        {
            get => (UserOrderHistory)GetValue(OrderHistoryItemProperty);
            set
            {
                if (OrderHistoryItem == value) return;
                SetValue(OrderHistoryItemProperty, value);
            }
        }

        /// <summary>
        /// The change callback is empty, so assigning or replacing this collection has no effect on
        /// any element inside this control.
        /// </summary>
        public static BindableProperty OrderDetailsProperty = BindableProperty.Create(
            nameof(OrderDetails),
            typeof(ObservableCollection<UserOrderDetail>),
            typeof(ContentView),
            null,
            BindingMode.OneWay,
            propertyChanged: (b, o, n) =>
            {

            });

        public ObservableCollection<UserOrderDetail> OrderDetails
        {
            get => (ObservableCollection<UserOrderDetail>)GetValue(OrderDetailsProperty);
            set
            {
                if (OrderDetails == value) return;
                SetValue(OrderDetailsProperty, value);
            }
        }

        /// <summary>
        /// Each string display property has a default of string.Empty and uses the same pattern:
        /// the callback copies the new value into one label. Because of the "as string" cast, a
        /// value that is not a string gives the label null text rather than throwing.
        /// </summary>
        public static BindableProperty OrderNumberProperty = BindableProperty.Create(
            nameof(OrderNumber),
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblOrderNumber.Text = n as string;
                }
            });

        /// <summary>
        /// Like the other display properties, this is normally set by the OrderHistoryItem
        /// callback. It can also be bound on its own, and the label then shows whichever of the two
        /// was assigned last.
        /// </summary>
        public string OrderNumber
        {
            get => (string)GetValue(OrderNumberProperty);
            set
            {
                if (OrderNumber == value) return;
                SetValue(OrderNumberProperty, value);
            }
        }

        public static BindableProperty CustomerNameProperty = BindableProperty.Create(
            nameof(CustomerName),
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblCustomerName.Text = n as string;
                }
            });

        public string CustomerName
        {
            get => (string)GetValue(CustomerNameProperty);
            set
            {
                if (CustomerName == value) return;
                SetValue(CustomerNameProperty, value);
            }
        }

        /// <summary>
        /// The customer number is copied unchanged. Only the customer name is lower-cased in the
        /// OrderHistoryItem callback.
        /// </summary>
        public static BindableProperty CustomerNumberProperty = BindableProperty.Create(
            nameof(CustomerNumber),
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblCustomerNumber.Text = n as string;
                }
            });

        public string CustomerNumber
        {
            get => (string)GetValue(CustomerNumberProperty);
            set
            {
                if (CustomerNumber == value) return;
                SetValue(CustomerNumberProperty, value);
            }
        }

        /// <summary>
        /// The two status lines go to separate labels, lblDeliveryStatusLine1 and
        /// lblDeliveryStatusLine2, and neither is combined with nor depends on the other.
        /// </summary>
        public static BindableProperty DeliveryStatusLine1Property = BindableProperty.Create(
            nameof(DeliveryStatusLine1),
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblDeliveryStatusLine1.Text = n as string;
                }
            });

        public string DeliveryStatusLine1
        {
            get => (string)GetValue(DeliveryStatusLine1Property);
            set
            {
                if (DeliveryStatusLine1 == value) return;
                SetValue(DeliveryStatusLine1Property, value);
            }
        }

        public static BindableProperty DeliveryStatusLine2Property = BindableProperty.Create(
            nameof(DeliveryStatusLine2),
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblDeliveryStatusLine2.Text = n as string;
                }
            });

        public string DeliveryStatusLine2
        {
            get => (string)GetValue(DeliveryStatusLine2Property);
            set
            {
                if (DeliveryStatusLine2 == value) return;
                SetValue(DeliveryStatusLine2Property, value);
            }
        }

        /// <summary>
        /// The icon is drawn as text: this string becomes the Text of lblDeliveryStatusIcon. Its
        /// color is applied separately, as that label's TextColor, through
        /// DeliveryStatusIconColorProperty.
        /// </summary>
        public static BindableProperty DeliveryStatusIconProperty = BindableProperty.Create(
            nameof(DeliveryStatusIcon),
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblDeliveryStatusIcon.Text = n as string;
                }
            });

        public string DeliveryStatusIcon
        {
            get => (string)GetValue(DeliveryStatusIconProperty);
            set
            {
                if (DeliveryStatusIcon == value) return;
                SetValue(DeliveryStatusIconProperty, value);
            }
        }

        /// <summary>
        /// The default is Color.Black, so until an order supplies a color the icon text is black.
        /// The callback unboxes n directly, which works because the property is declared with type
        /// Color.
        /// </summary>
        public static BindableProperty DeliveryStatusIconColorProperty = BindableProperty.Create(
            nameof(DeliveryStatusIconColor),
            typeof(Color),
            typeof(ContentView),
            Color.Black,
            BindingMode.TwoWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblDeliveryStatusIcon.TextColor = (Color)n;
                }
            });

        public Color DeliveryStatusIconColor
        {
            get => (Color)GetValue(DeliveryStatusIconColorProperty);
            set
            {
                if (DeliveryStatusIconColor == value) return;
                SetValue(DeliveryStatusIconColorProperty, value);
            }
        }

        /// <summary>
        /// The command properties have no change callback. They are only read inside the tap
        /// handlers built in the constructor, so the command bound at the moment of the tap is the
        /// one that runs.
        /// </summary>
        public static readonly BindableProperty ShowSignatureCommandProperty = BindableProperty.Create(
            nameof(ShowSignatureCommand),
            typeof(ICommand),
            typeof(OrderCard));

        public ICommand ShowSignatureCommand
        {
            get => (ICommand)GetValue(ShowSignatureCommandProperty);
            set => SetValue(ShowSignatureCommandProperty, value);
        }

        /// <summary>
        /// Set to the current order by the OrderHistoryItem callback. A parent can also set it
        /// directly, but the next item assignment will overwrite it.
        /// </summary>
        public static readonly BindableProperty ShowSignatureCommandParameterProperty = BindableProperty.Create(
            nameof(ShowSignatureCommandParameter),
            typeof(object),
            typeof(OrderCard));

        public object ShowSignatureCommandParameter
        {
            get => GetValue(ShowSignatureCommandParameterProperty);
            set => SetValue(ShowSignatureCommandParameterProperty, value);
        }

        /// <summary>
        /// This setter, unlike most others here, has no equality check, so every assignment goes to
        /// SetValue. The visibility change itself only happens through the callback.
        /// </summary>
        public static readonly BindableProperty IsSignatureIconVisibleProperty = BindableProperty.Create(
            nameof(IsSignatureIconVisible),
            typeof(bool),
            typeof(ContentView),
            true,
            BindingMode.TwoWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblFileSignatureIcon.IsVisible = (bool)n;
                }
            });

        public bool IsSignatureIconVisible
        {
            get => (bool)GetValue(IsSignatureIconVisibleProperty);
            set => SetValue(IsSignatureIconVisibleProperty, value);
        }

        /// <summary>
        /// The map icon is shown by default. After an order is assigned, the OrderHistoryItem
        /// callback copies the item's IsMapIconVisible flag here unchanged.
        /// </summary>
        public static BindableProperty IsMapIconVisibleProperty = BindableProperty.Create(
            nameof(IsMapIconVisible),
            typeof(bool),
            typeof(OrderCard),
            true,
            BindingMode.TwoWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblMapIcon.IsVisible = (bool)n;
                }
            });


        public bool IsMapIconVisible
        {
            get => (bool)GetValue(IsMapIconVisibleProperty);
            set
            {
                if (IsMapIconVisible == value) return;
                SetValue(IsMapIconVisibleProperty, value);
            }
        }

        /// <summary>
        /// The OrderHistoryItem callback never sets this property, so the details icon stays
        /// visible unless a parent binds or sets it to false.
        /// </summary>
        public static BindableProperty IsDetailsIconVisibleProperty = BindableProperty.Create(
            nameof(IsDetailsIconVisible),
            typeof(bool),
            typeof(OrderCard),
            true,
            BindingMode.TwoWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.lblDetailsIcon.IsVisible = (bool)n;
                }
            });

        public bool IsDetailsIconVisible
        {
            get => (bool)GetValue(IsDetailsIconVisibleProperty);
            set
            {
                if (IsDetailsIconVisible == value) return;
                SetValue(IsDetailsIconVisibleProperty, value);
            }
        }

        /// <summary>
        /// Shows or hides the whole layoutDetails container, not just an icon. Like
        /// IsDetailsIconVisible, only outside code changes it; assigning an order leaves it alone.
        /// </summary>
        public static BindableProperty IsDetailsVisibleProperty = BindableProperty.Create(
            nameof(IsDetailsVisible),
            typeof(bool),
            typeof(OrderCard),
            true,
            BindingMode.TwoWay,
            propertyChanged: (b, o, n) =>
            {
                if (b is OrderCard ctrl)
                {
                    ctrl.layoutDetails.IsVisible = (bool)n;
                }
            });


        public bool IsDetailsVisible
        {
            get => (bool)GetValue(IsDetailsVisibleProperty);
            set
            {
                if (IsDetailsVisible == value) return;
                SetValue(IsDetailsVisibleProperty, value);
            }
        }

        /// <summary>
        /// Read only when lblMapIcon is tapped. If it is null at that moment, the tap does nothing.
        /// </summary>
        public static readonly BindableProperty ShowMapCommandProperty = BindableProperty.Create(
            nameof(ShowMapCommand),
            typeof(ICommand),
            typeof(OrderCard));

        public ICommand ShowMapCommand
        {
            get => (ICommand)GetValue(ShowMapCommandProperty);
            set => SetValue(ShowMapCommandProperty, value);
        }

        public static readonly BindableProperty ShowMapCommandParameterProperty = BindableProperty.Create(
            nameof(ShowMapCommandParameter),
            typeof(object),
            typeof(OrderCard));

        public object ShowMapCommandParameter
        {
            get => GetValue(ShowMapCommandParameterProperty);
            set => SetValue(ShowMapCommandParameterProperty, value);
        }
        /// <summary>
        /// Read only when lblDetailsIcon is tapped. The card does not change IsDetailsVisible
        /// itself, so any expanding or collapsing has to come from whoever supplies this command.
        /// </summary>
        public static readonly BindableProperty ShowDetailsCommandProperty = BindableProperty.Create(
            nameof(ShowDetailsCommand),
            typeof(ICommand),
            typeof(OrderCard));

        public ICommand ShowDetailsCommand
        {
            get => (ICommand)GetValue(ShowDetailsCommandProperty);
            set => SetValue(ShowDetailsCommandProperty, value);
        }

        public static readonly BindableProperty ShowDetailsCommandParameterProperty = BindableProperty.Create(
            nameof(ShowDetailsCommandParameter),
            typeof(object),
            typeof(OrderCard));

        public object ShowDetailsCommandParameter
        {
            get => GetValue(ShowDetailsCommandParameterProperty);
            set => SetValue(ShowDetailsCommandParameterProperty, value);
        }

        /// <summary>
        /// InitializeComponent must run first because it creates the named labels. Both the gesture
        /// recognizers below and every property callback write to those labels.
        /// </summary>
        public OrderCard()
        {
            InitializeComponent();

            lblFileSignatureIcon.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The ?. makes a tap with no bound command do nothing. The parameter is read
                    // when the tap happens, so it is the order most recently assigned to the card.
                    ShowSignatureCommand?.Execute(ShowSignatureCommandParameter);
                })
            });

            lblMapIcon.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Uses the map parameter, which the OrderHistoryItem callback sets to the same
                    // order object as the other two parameters.
                    ShowMapCommand?.Execute(ShowMapCommandParameter);
                })
            });

            lblDetailsIcon.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Runs the details command with the current details parameter. Tapping only
                    // works while lblDetailsIcon is visible, which is controlled by
                    // IsDetailsIconVisible.
                    ShowDetailsCommand?.Execute(ShowDetailsCommandParameter);
                })
            });
        }
    }
}

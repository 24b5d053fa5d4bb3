// Stands for the R class that the Android build generates from src/Resources: one constant per line;
// a new entry takes the next free number of its kind (ids 0x7F07xxxx, drawables 0x7F06xxxx, ...).
[assembly: global::Android.Runtime.ResourceDesignerAttribute("Voyage.Resource", IsApplication = true)]

namespace Voyage
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int FATALICON_image = 2131099904;
            public const int WARNINGICON_image = 2131099905;
            public const int activity = 2131099906;
            public const int boat = 2131099907;
            public const int camera_icon = 2131099908;
            public const int car = 2131099909;
            public const int cl_eye = 2131099910;
            public const int cruise_icon = 2131099911;
            public const int flight_icon_left = 2131099912;
            public const int flight_icon_right = 2131099913;
            public const int globe_icon = 2131099914;
            public const int helicopter = 2131099915;
            public const int helicopter_icon = 2131099916;
            public const int hotel = 2131099917;
            public const int hotel_icon = 2131099918;
            public const int icon = 2131099919;
            public const int no_bookings = 2131099920;
            public const int open_eye = 2131099921;
            public const int plane_arrive = 2131099922;
            public const int plane_depart = 2131099923;
            public const int rental_car_icon = 2131099924;
            public const int train = 2131099925;
            public const int train_icon = 2131099926;
            public const int transport_icon = 2131099927;
            public const int airport = 2131100382;
            public const int calling = 2131100390;
            public const int capital = 2131100391;
            public const int climate = 2131100395;
            public const int contact = 2131100416;
            public const int cruising = 2131100418;
            public const int currency = 2131100419;
            public const int customs = 2131100420;
            public const int default_topic = 2131100422;
            public const int drinks = 2131100423;
            public const int driving = 2131100424;
            public const int economy = 2131100425;
            public const int electricity = 2131100427;
            public const int embassy = 2131100428;
            public const int entry = 2131100429;
            public const int food = 2131100432;
            public const int geography = 2131100434;
            public const int government = 2131100437;
            public const int holidays = 2131100441;
            public const int hours = 2131100444;
            public const int insurance = 2131100466;
            public const int language = 2131100467;
            public const int laws = 2131100468;
            public const int links = 2131100470;
            public const int medical = 2131100474;
            public const int population = 2131100498;
            public const int religion = 2131100504;
            public const int security = 2131100505;
            public const int shared_ride = 2131100506;
            public const int shopping = 2131100509;
            public const int size = 2131100511;
            public const int special = 2131100514;
            public const int special_events = 2131100515;
            public const int threat_level = 2131100518;
            public const int tipping = 2131100520;
            public const int transport = 2131100527;
            public const int warning = 2131100535;
        }

        public partial class Id
        {
            public const int airlineItemText = 2131165185;
            public const int spinnerItemText = 2131165317;
            public const int action_addlocation = 2131165440;
            public const int action_cancel_travel = 2131165441;
            public const int action_save = 2131165442;
            public const int action_search = 2131165443;
            public const int AlertListView = 2131165444;
            public const int alertsListView = 2131165445;
            public const int arrivalAirport = 2131165446;
            public const int arrivalDateTime = 2131165447;
            public const int body = 2131165448;
            public const int body2 = 2131165449;
            public const int ButtonAction = 2131165450;
            public const int ButtonActionDeviate = 2131165451;
            public const int buttonLookup = 2131165452;
            public const int buttonNewActivity = 2131165453;
            public const int buttonNewCarRental = 2131165454;
            public const int buttonNewFlight = 2131165455;
            public const int buttonNewHotel = 2131165456;
            public const int buttonNewOther = 2131165457;
            public const int buttonNewRail = 2131165458;
            public const int buttonPrivacy = 2131165459;
            public const int buttonRegister = 2131165460;
            public const int buttonSignUp = 2131165461;
            public const int buttonSignUpLogin = 2131165462;
            public const int buttonTripHotelCheckIn = 2131165463;
            public const int buttonTripHotelCheckOut = 2131165464;
            public const int categoryHeader = 2131165465;
            public const int categoryIcon = 2131165466;
            public const int clearAlerts = 2131165467;
            public const int countriesListView = 2131165468;
            public const int dateEditText = 2131165469;
            public const int delete = 2131165470;
            public const int departureAirport = 2131165471;
            public const int departureDateTime = 2131165472;
            public const int description = 2131165473;
            public const int descriptionEditText = 2131165474;
            public const int editTextActivityDescription = 2131165475;
            public const int editTextCity = 2131165476;
            public const int editTextCountry = 2131165477;
            public const int editTextEmailAddress = 2131165478;
            public const int editTextFirstName = 2131165479;
            public const int editTextHomeCountry = 2131165480;
            public const int editTextInsurancePolicy = 2131165481;
            public const int editTextInsuranceProvider = 2131165482;
            public const int editTextLastName = 2131165483;
            public const int editTextLatitude = 2131165484;
            public const int editTextLongitude = 2131165485;
            public const int editTextPassword = 2131165486;
            public const int editTextPlace = 2131165487;
            public const int editTextState = 2131165488;
            public const int editTextTripDescription = 2131165489;
            public const int editTextTripName = 2131165490;
            public const int editTextUsername = 2131165491;
            public const int flightSegmentList = 2131165492;
            public const int homeListView = 2131165493;
            public const int image = 2131165494;
            public const int ImageButtonArrivalMap = 2131165495;
            public const int ImageButtonDepartureMap = 2131165496;
            public const int imagebuttonDropOffMap = 2131165497;
            public const int imageButtonMap = 2131165498;
            public const int imagebuttonPickUpMap = 2131165499;
            public const int imageView = 2131165500;
            public const int imageView1 = 2131165501;
            public const int imageViewTravelType = 2131165502;
            public const int list = 2131165503;
            public const int listViewLocations = 2131165504;
            public const int menu_alerts = 2131165505;
            public const int menu_countries = 2131165506;
            public const int menu_settings = 2131165507;
            public const int menu_trip_car_rental_delete = 2131165508;
            public const int menu_trip_car_rental_save = 2131165509;
            public const int menu_trips = 2131165510;
            public const int menuBasicSave = 2131165511;
            public const int menuTripAddSegment = 2131165512;
            public const int menuTripDelete = 2131165513;
            public const int nameEditText = 2131165514;
            public const int nav_action = 2131165515;
            public const int newTrip = 2131165516;
            public const int pager = 2131165517;
            public const int RelativeLayout1 = 2131165518;
            public const int rootLayout = 2131165519;
            public const int save = 2131165520;
            public const int search_action_toolbar = 2131165521;
            public const int segementTypeLabel = 2131165522;
            public const int segmentLabel = 2131165523;
            public const int segmentLocality = 2131165524;
            public const int statusEditText = 2131165525;
            public const int Summary = 2131165526;
            public const int textEditFlightAirline = 2131165527;
            public const int TextEditFlightArrivalAirport = 2131165528;
            public const int TextEditFlightArrivalDate = 2131165529;
            public const int textEditFlightDate = 2131165530;
            public const int TextEditFlightDepartureAirport = 2131165531;
            public const int TextEditFlightDepartureDate = 2131165532;
            public const int textEditFlightNumber = 2131165533;
            public const int textSignUp = 2131165534;
            public const int textView1 = 2131165535;
            public const int textView3 = 2131165536;
            public const int textView4 = 2131165537;
            public const int textview_trip_dropoff_date = 2131165538;
            public const int textview_trip_dropoff_location = 2131165539;
            public const int textview_trip_pickup_date = 2131165540;
            public const int textview_trip_pickup_location = 2131165541;
            public const int textViewAccommodationCheckInDate = 2131165542;
            public const int textViewAccommodationCheckOutDate = 2131165543;
            public const int TextViewActions = 2131165544;
            public const int textViewActivityEndDate = 2131165545;
            public const int textViewActivityLocation = 2131165546;
            public const int textViewActivityStartDate = 2131165547;
            public const int TextViewArrivalDate = 2131165548;
            public const int TextViewArrivalLocation = 2131165549;
            public const int TextViewDepartureDate = 2131165550;
            public const int TextViewDepartureLocation = 2131165551;
            public const int textViewHotelLocationCity = 2131165552;
            public const int textViewHotelLocationCountry = 2131165553;
            public const int textViewHotelLocationPlace = 2131165554;
            public const int textViewHotelLocationState = 2131165555;
            public const int textViewHotelLocationStreet1 = 2131165556;
            public const int textViewHotelLocationStreet2 = 2131165557;
            public const int textViewLocationType = 2131165558;
            public const int textViewRegistrationFailed = 2131165559;
            public const int TextViewSettingsPrivacyDescription = 2131165560;
            public const int TextViewSettingsPrivacySummary = 2131165561;
            public const int textViewSignUpFailed = 2131165562;
            public const int textViewTimeZone = 2131165563;
            public const int textViewTravelType = 2131165564;
            public const int textViewTripActions = 2131165565;
            public const int title = 2131165566;
            public const int ToolBar = 2131165567;
            public const int toolbar = 2131165568;
            public const int transportationIcon = 2131165569;
            public const int trip_segment_action_button_arrive = 2131165570;
            public const int trip_segment_action_button_confirm = 2131165571;
            public const int trip_segment_action_delete = 2131165572;
            public const int trip_segment_action_save = 2131165573;
            public const int trip_segment_actions_label = 2131165574;
            public const int trip_segment_flight_airline_value = 2131165575;
            public const int trip_segment_flight_airport_end_value = 2131165576;
            public const int trip_segment_flight_airport_start_value = 2131165577;
            public const int trip_segment_flight_arrival_airport_location = 2131165578;
            public const int trip_segment_flight_date_end_value = 2131165579;
            public const int trip_segment_flight_date_start_value = 2131165580;
            public const int trip_segment_flight_departure_airport_location = 2131165581;
            public const int trip_segment_flight_number_value = 2131165582;
            public const int trip_segment_toolbar_delete = 2131165583;
            public const int trip_segment_toolbar_save = 2131165584;
            public const int TripListView = 2131165585;
            public const int TripSegmentButtonArrive = 2131165586;
            public const int TripSegmentButtonConfirm = 2131165587;
            public const int tripsListView = 2131165588;
        }

        public partial class Layout
        {
            public const int activity_location_edit = 2131361792;
            public const int activity_location_lookup = 2131361793;
            public const int activity_main = 2131361794;
            public const int activity_nosubscription = 2131361795;
            public const int activity_settings = 2131361796;
            public const int activity_signup = 2131361797;
            public const int activity_signup_success = 2131361798;
            public const int activity_trip_car_rental = 2131361799;
            public const int activity_tripsegment = 2131361800;
            public const int Alerts = 2131361801;
            public const int Alerts_Row = 2131361802;
            public const int android_activity_flight = 2131361803;
            public const int android_activity_listview_toolbar_centered = 2131361804;
            public const int android_wizard_home_country = 2131361805;
            public const int android_wizard_insurance = 2131361806;
            public const int Countries = 2131361807;
            public const int Countries_Row = 2131361808;
            public const int CountryGuideAlert = 2131361809;
            public const int CountryGuideCard = 2131361810;
            public const int CountryGuideSummaryItem = 2131361811;
            public const int CountryProfile = 2131361812;
            public const int CountryProfileSummary = 2131361813;
            public const int custom_trip_list = 2131361814;
            public const int custom_trip_segment = 2131361815;
            public const int custom_trip_segment_header = 2131361816;
            public const int FlightSegment = 2131361817;
            public const int FlightSegments = 2131361818;
            public const int layout_airline_item = 2131361819;
            public const int layout_booking_list_flight_info = 2131361820;
            public const int layout_home_list_item = 2131361821;
            public const int layout_spinner_item = 2131361822;
            public const int new_trip_segment = 2131361823;
            public const int PickerString = 2131361824;
            public const int Register = 2131361825;
            public const int trip = 2131361826;
            public const int trip_activity = 2131361827;
            public const int trip_basic = 2131361828;
            public const int trip_segment_flight = 2131361829;
            public const int TripHotel = 2131361830;
            public const int Trips = 2131361831;
        }

        public partial class Menu
        {
            public const int action_bar = 2131492864;
            public const int activity_menu = 2131492865;
            public const int alert_menu = 2131492866;
            public const int delete_save_menu = 2131492867;
            public const int main_menu = 2131492868;
            public const int menu_location = 2131492869;
            public const int menu_location_lookup = 2131492870;
            public const int new_trip_menu = 2131492871;
            public const int picker_menu = 2131492872;
            public const int search_menu = 2131492873;
            public const int toolbar_menu_tripsegment = 2131492874;
            public const int trip_basic_menu = 2131492875;
            public const int trip_car_rental = 2131492876;
            public const int trip_menu = 2131492877;
            public const int trip_segment_menu = 2131492878;
            public const int wizard_toolbar_menu = 2131492879;
        }

        public partial class String
        {
            public const int app_name = 2131623936;
        }

        public partial class Style
        {
            public const int AppTheme = 2131689472;
            public const int MyTheme_Splash = 2131689473;
        }
    }
}

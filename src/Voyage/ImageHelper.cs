using com.welvelor.data;
using Voyage;

namespace Com.Welvelor.Utils
{
    /// <summary>
    /// Icons for travel types, by the same exact, case-sensitive names as the trip segment list.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// A missing type, an ID of 0 or an unlisted name gets the generic transport icon; flights
        /// get the departing plane.
        /// </summary>
        public static int GetSegmentImage(TravelType travelType)
        {
            string name = travelType == null || travelType.TravelTypeID == 0 ? "" : travelType.TravelTypeName;
            switch (name)
            {
                case "Commercial Flight":
                case "Private Jet":
                case "Charter Flight":
                    return Resource.Drawable.flight_icon_right;
                case "Train":
                    return Resource.Drawable.train_icon;
                case "Car":
                case "Limousine":
                case "Taxi":
                    return Resource.Drawable.rental_car_icon;
                case "Helicopter":
                    return Resource.Drawable.helicopter_icon;
                case "Bicycle":
                    return Resource.Drawable.camera_icon;
                case "Ferry":
                case "Ship":
                    return Resource.Drawable.cruise_icon;
                default:
                    return Resource.Drawable.transport_icon;
            }
        }
    }
}

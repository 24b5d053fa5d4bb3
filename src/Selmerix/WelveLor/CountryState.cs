/*
 * Plain data holder pairing a country code with a state's code and name.
 */
namespace Selmerix.WelveLor
{
    public class CountryState
    {
        public string CountryCode { get; set; }
        public string StateCode { get; set; }
        public string StateName { get; set; }
    }
}

/*
 * Holds geolocation and network details for an IP address, and fills part of them from a MaxMind
 * Insights response. Fields the factory does not set keep their defaults (null strings, zero
 * numbers). Summarize renders every field as newline-separated label and value text, so fields
 * never set appear empty or as 0.
 */
namespace Telsavia.Tasks {
	using System;

	internal class IPGeoInfo
	{
		internal string CountryCode { get; set; }
		internal string CountryName { get; set; }
		internal string State { get; set; }
		internal string StateName { get; set; }
		internal string City { get; set; }
		internal float Latitude { get; set; }
		internal float Longitude { get; set; }
		internal int MetroCode { get; set; }
		internal int AreaCode { get; set; }
		internal string TimeZone { get; set; }
		internal string Continent { get; set; }
		internal string PostalCode { get; set; }
		internal string ISPName { get; set; }
		internal string NetOwner { get; set; }
		internal string Domain { get; set; }
		internal string ASNumber { get; set; }
		internal string NetSpeed { get; set; }
		internal string UserType { get; set; }
		internal int AccuracyRadius { get; set; }
		internal int CountryConfidence { get; set; }
		internal int CityConfidence { get; set; }
		internal int RegionConfidence { get; set; }
		internal int PostalCodeConfidence { get; set; }
		internal string Error { get; set; }

		/// <summary>
		/// Private, so outside this class instances come only from CreateFromMaxMind.
		/// </summary>
		private IPGeoInfo() { }

		public static IPGeoInfo CreateFromMaxMind(MaxMind.GeoIP2.Responses.InsightsResponse response) {
			IPGeoInfo geoipInfo = new IPGeoInfo {
				CountryCode = response.Country.IsoCode,
				CountryName = response.Country.Name
			};
			// Only the first subdivision is kept; without this guard an empty or null list would
			// throw on index 0.
			if (response.Subdivisions != null && response.Subdivisions.Count > 0) {
				geoipInfo.State = response.Subdivisions[0].IsoCode;
				geoipInfo.StateName = response.Subdivisions[0].Name;
			}
			geoipInfo.City = response.City.Name;
			// A missing coordinate becomes 0 rather than null, then narrows from double to float.
			geoipInfo.Latitude = (float)response.Location.Latitude.GetValueOrDefault();
			geoipInfo.Longitude = (float)response.Location.Longitude.GetValueOrDefault();
			geoipInfo.Continent = response.Continent.Name;
			geoipInfo.ASNumber = response.Traits.AutonomousSystemNumber.ToString();
			geoipInfo.ISPName = response.Traits.Isp;
			geoipInfo.NetOwner = response.Traits.Organization;
			geoipInfo.UserType = response.Traits.UserType;
			// When MaxMind supplies no city confidence, 99 is stored instead, so a missing value
			// cannot be told apart from a reported 99.
			geoipInfo.CityConfidence = response.City.Confidence.HasValue ? response.City.Confidence.Value : 99;
			return geoipInfo;
		}

		internal string Summarize() {
			// The state line prints StateName; the ISO State code is not part of the summary.
			return string.Format("Country Code: {0}\n Country Name:{1}\nState: {2}\nCity:{3}\nLatitude: {4}\nLongitude: {5}\nMetroCode: {6}\nAreaCode: {7}\nTimeZone: {8}\nContinent: {9}\nPostalCode: {10}\nISP Name: {11}\nNetOwner: {12}\nDomain:{13}\nASNumber: {14}\nNetSpeed: {15}\nUserType: {16}\nAccuracy Radius: {17}\nCountryConfidence: {18}\nCityConfidence: {19}\nRegionConfidence: {20}\nPostalCodeConfidence: {21}\nError: {22}", CountryCode, CountryName, StateName, City, Latitude, Longitude, MetroCode, AreaCode, TimeZone, Continent, PostalCode, ISPName, NetOwner, Domain, ASNumber, NetSpeed, UserType, AccuracyRadius, CountryConfidence, CityConfidence, RegionConfidence, PostalCodeConfidence, Error);
		}

	}
}

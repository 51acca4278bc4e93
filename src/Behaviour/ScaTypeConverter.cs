namespace Brironix.UISigma.Behaviour {
	using System;
	using System.Globalization;

	public sealed class ScaTypeConverter {
		private static string[] m_arDateFormats = {"yyyy-MM-dd", "yyyy-MM-ddTHH:mm", "yyyy-MM-ddTHH:mm:ss"};

		private ScaTypeConverter() {
		}

		/// <summary>
		/// An XML date or dateTime as yyyyMMddHHmm; a value that does not parse throws
		/// FormatException.
		/// </summary>
		public static string XmlStringToDate(string strValue) {
			return DateTime.ParseExact(strValue, m_arDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None).ToString("yyyyMMddHHmm");
		}

		public static string XmlStringToBoolean(string strValue) {
			return (strValue == "true" || strValue == "1") ? "1" : "0";
		}
	}
}

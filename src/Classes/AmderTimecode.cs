/*
 * Stores a time offset as a TimeSpan and converts it to and from text of up to five numbers (days,
 * hours, minutes, seconds, hundredths). SetTimecode does all parsing and backs the string
 * constructor, Parse and TryParse. ToString writes the value back with " , " separators, which
 * SetTimecode accepts again. The formatter members let String.Format hand an AmderTimecode
 * argument to that ToString.
 */
using System;

namespace AMDER.Classes {
	public class AmderTimecode : IFormatProvider, ICustomFormatter {
		private TimeSpan timespan;

		private String FORMAT_3T = "{0:D2} , {1:D2} , {2:D2}";
		private String FORMAT_4T = "{0:D2} , {1:D2} , {2:D2} , {3:D2}";
		private String FORMAT_5T = "{0:D2} , {1:D2} , {2:D2} , {3:D2} , {4:D2}";

		public AmderTimecode() {
		}

		public AmderTimecode(String inp) {
			this.SetTimecode(inp);
		}

		/// <summary>
		/// Parses different types of timecode strings into TimeSpan
		/// </summary>
		/// <param name="timestring">string to parse</param>
		/// <returns>the timestring as TimeSpan</returns>
		public TimeSpan SetTimecode( String timestring ) {
			// Separators are normalised before splitting: " , " and " . " become one space and any
			// remaining comma becomes a space, so "01 , 02 , 03" and "01,02,03" both split into
			// "01", "02", "03". The string must not be null, because Replace is called on it
			// directly.
			string passed = timestring.Replace(" , ", " ").Replace(" . ", " ").Replace(",", " ");
            String[] nums = passed.Split(' ');
			int days = 0;
			int hours = 0;
			int minutes = 0;
			int seconds = 0;
			int hundredths = 0;

			// Account for the differing number of trailing spaces
			int count = nums.Length;
			while( count > 0 && nums[count - 1].Trim().Equals("") ) {
				count--;
			}
			// Fields are counted from the right, so the last one is always hundredths: "01,02,03"
			// gives 1 minute, 2 seconds and 3 hundredths. A field that fails to parse leaves its
			// part at zero, and fields past the fifth are ignored.
			if( count > 4 ) {
				Int32.TryParse(nums[0], out days);
				Int32.TryParse(nums[1], out hours);
				Int32.TryParse(nums[2], out minutes);
				Int32.TryParse(nums[3], out seconds);
				Int32.TryParse(nums[4], out hundredths);
			}
			else if( count > 3 ) {
				Int32.TryParse(nums[0], out hours);
				Int32.TryParse(nums[1], out minutes);
				Int32.TryParse(nums[2], out seconds);
				Int32.TryParse(nums[3], out hundredths);
			} else if( count > 2 ) {
				Int32.TryParse(nums[0], out minutes);
				Int32.TryParse(nums[1], out seconds);
				Int32.TryParse(nums[2], out hundredths);
			} else if( count > 1 ) {
				Int32.TryParse(nums[0], out seconds);
				Int32.TryParse(nums[1], out hundredths);
			} else if( count > 0 ) {
				Int32.TryParse(nums[0], out hundredths);
			}
			// Hundredths become milliseconds by multiplying by ten, so 3 is stored as 30 ms.
			// TimeSpan carries oversized parts upward, so 75 seconds becomes 1 minute 15 seconds.
			timespan = new TimeSpan(days, hours, minutes, seconds, hundredths*10);
			return timespan;
		}

		public override string ToString() {
			return ToString("", null);
		}

		/// <summary>
		/// Chooses the shortest layout that keeps every nonzero leading part, and both parameters
		/// are ignored. Milliseconds are divided by ten with truncation, so 1 h 2 min 3 s 45 ms
		/// prints as "01 , 02 , 03 , 04".
		/// </summary>
		public string ToString(string formatter, System.Globalization.CultureInfo ci) {
			if( timespan.Days != 0 ) {
				return String.Format(FORMAT_5T, timespan.Days, timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds/10);
			} else if( timespan.Hours != 0 ) {
				return String.Format(FORMAT_4T, timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds/10);
			} else {
				return String.Format(FORMAT_3T, timespan.Minutes, timespan.Seconds, timespan.Milliseconds/10);
			}
		}

		/// <summary>
		/// Always returns true, because SetTimecode never rejects input.
		/// </summary>
		public static bool TryParse(String inp, out AmderTimecode at) {
			at = new AmderTimecode();
			at.SetTimecode(inp);
			return true;
		}

		public static AmderTimecode Parse(String inp) {
			AmderTimecode at = new AmderTimecode();
			at.SetTimecode(inp);
			return at;
		}

		#region IFormatProvider Members

		public object GetFormat(Type formatType) {
			if( formatType == typeof(ICustomFormatter)) {
				return this;
			}
			return null;
		}

		#endregion

		#region ICustomFormatter Members

		/// <summary>
		/// Only an exact AmderTimecode argument uses this type's ToString. A FormatException from
		/// any other argument is rethrown with the format string named in the message.
		/// </summary>
		public string Format(string fmt, object arg, IFormatProvider formatProvider) {
			string rv;
			if( arg.GetType() == typeof(AmderTimecode)) {
				return arg.ToString();
			}
			else {
				try {
					rv = HandleOtherFormats(fmt, arg);
				}
				catch( FormatException e) {
					throw new FormatException(String.Format("The format of '{0}' is invalid.", fmt), e);
				}
			}
			return rv;
		}

		private string HandleOtherFormats( string format, object arg ) {
			if( arg is IFormattable ) {
				return ((IFormattable)arg).ToString(format, System.Globalization.CultureInfo.CurrentCulture);
			}
			else if( arg != null ) {
				return arg.ToString();
			}
			else {
				return String.Empty;
			}
		}

		#endregion
	}
}

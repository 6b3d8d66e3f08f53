/*
 * Keeps a three-way flag as "Yes", "No" or "-" and converts between free text, that stored word
 * and the single letters "P" and "O" used in spreadsheet cells. SetTristate normalises every input
 * and backs the string constructor, Parse and TryParse. The formatter members work as in
 * AmderTimecode, and also pass plain strings through unchanged.
 */
using System;

namespace AMDER.Classes {
	/// <summary>
	/// A very simple switch class, with a string for the value and ToString variations
	/// </summary>
	public class AmderTristate : IFormatProvider, ICustomFormatter {
		private string tristate = "-";

		public AmderTristate() {
		}

		public AmderTristate( string inp ) {
			this.SetTristate(inp);
		}

		public string SetTristate( string inp ) {
			// Case and surrounding spaces are ignored, and only the first letter counts: "Y" gives
			// "Yes", "nope" gives "No", while "" and "maybe" give "-".
			inp = inp.Trim().ToLower();
			tristate = inp.Equals("") ? "-" : ( inp.StartsWith("y") ? "Yes" : (inp.StartsWith("n") ? "No" : "-"));
			return tristate;
		}

		public override string ToString() {
			return ToString("", null);
		}

		public string ToString(string formatter, System.Globalization.CultureInfo ci) {
			return tristate;
		}

		public string ToWingDings2() {
			// "Yes" maps to "P", "No" maps to "O", and "-" maps to an empty string.
			string rv = tristate.Equals("") ? "" : tristate.ToLower().StartsWith("y") ? "P" : tristate.ToLower().StartsWith("n") ? "O" : "";
			return rv;
		}

		public static string ParseBack( string inp ) {
			// Only an exact "p" or "o", after trimming and lowercasing, is recognised; any other
			// text, including an empty cell, gives "-". The result is always a word that
			// SetTristate accepts unchanged.
			inp = inp.ToLower().Trim();
			if( !inp.Equals("o") ) {
				if( !inp.Equals("p") ) {
					return "-";
				} else {
					return "Yes";
				}
			} else {
				return "No";
			}
		}

		/// <summary>
		/// Always returns true, since SetTristate maps any unrecognised text to "-".
		/// </summary>
		public static bool TryParse( String inp, out AmderTristate at ) {
			at = new AmderTristate();
			at.SetTristate(inp);
			return true;
		}

		public static AmderTristate Parse( String inp ) {
			AmderTristate at = new AmderTristate();
			at.SetTristate(inp);
			return at;
		}

		#region IFormatProvider Members

		public object GetFormat(Type formatType) {
			if( formatType == typeof(ICustomFormatter)) {
				return this;
			}
			return null;
		}

		#endregion // End IFormatProvider Members

		#region ICustomFormatter Members

		public string Format(string fmt, object arg, IFormatProvider formatProvider) {
			string rv;
			if ((arg.GetType() == typeof(AmderTristate)) || (arg.GetType() == typeof(String))) {
				return arg.ToString();
			} else {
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
			if(arg is IFormattable) {
				return ((IFormattable)arg).ToString(format, System.Globalization.CultureInfo.CurrentCulture);
			} else if(arg != null) {
				return arg.ToString();
			} else {
				return String.Empty;
			}
		}

		#endregion
	}
}

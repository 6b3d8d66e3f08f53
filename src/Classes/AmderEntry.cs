/*
 * Holds one dialogue entry: actor name, script page, episode number, in and out timecodes, five
 * three-way flags, a language and a fixed marker. The constructor creates all five flags, so each
 * starts as "-" instead of null. The two timecodes stay null until they are assigned.
 */
namespace AMDER.Classes {
	public class AmderEntry {
		public string Name { get; set; }
		public int Page { get; set; }
		public int Episode { get; set; }
		public AmderTimecode TimecodeIN { get; set; }
		public AmderTimecode TimecodeOUT { get; set; }
		public AmderTristate MQ_VO { get; set; }
		public AmderTristate MQ_Script { get; set; }
		public AmderTristate MQ_Mots { get; set; }
		public AmderTristate Song { get; set; }
		public AmderTristate Reaction { get; set; }
		public string Language { get; set; }
		public bool Fixed { get; set; }

		public AmderEntry() {
			this.MQ_VO = new AmderTristate();
			this.MQ_Script = new AmderTristate();
			this.MQ_Mots = new AmderTristate();
			this.Song = new AmderTristate();
			this.Reaction = new AmderTristate();
		}
	}
}

/*
 * Maps instrument enum values to asset name strings, with a fixed string for each listed case.
 */
using ScaleTrainer.Enums;

namespace ScaleTrainer.Services
{
	public static class AssetHelper
	{
		public static string InstrumentToAsset(InstrumentEnum e)
		{
			switch (e)
			{
				case InstrumentEnum.Violin: return "inst_violin";
				case InstrumentEnum.Viola: return "inst_violin";
				case InstrumentEnum.Ukelele: return "inst_ukelele";
				case InstrumentEnum.BassGuitar: return "inst_bass";
				case InstrumentEnum.Cello: return "inst_cello";
				case InstrumentEnum.Guitar: return "inst_guitar";
				case InstrumentEnum.Mandolin: return "inst_mandolin";
			}

			// Any instrument without a case above reaches this line, and the default for string is
			// null.
			return default;
		}
	}
}

/*
 * Base type for analysis warnings, where each nested subclass sets a fixed Type and takes a
 * message. Type and Message have private setters, so only code inside Warning, including its
 * nested classes, can assign them.
 */
namespace DortaTor.Analysis.Fft {
	public abstract class Warning {
		/// <summary>
		/// A subclass declared outside Warning cannot set this, so it keeps the enum default,
		/// OverlappingHarmonics, and its Message stays null.
		/// </summary>
		public WarningTypes Type { get; private set; }
		public string Message { get; private set; }

		/// <summary>
		/// Protected, so a warning is created only through a subclass.
		/// </summary>
		protected Warning() { }

		public class OverlappingHarmonicsWarning : Warning {
			public OverlappingHarmonicsWarning(string message) {
				this.Type = Warning.WarningTypes.OverlappingHarmonics;
				this.Message = message;
			}
		}

		public class AveragingFFTDataResetSampleCountChangedWarning : Warning {
			public AveragingFFTDataResetSampleCountChangedWarning(string message) {
				this.Type = Warning.WarningTypes.AveragingFFTDataResetSampleCountChanged;
				this.Message = message;
			}
		}

		public class AveragingFFTSampleCountTruncatedWarning : Warning {
			public AveragingFFTSampleCountTruncatedWarning(string message) {
				this.Type = Warning.WarningTypes.AveragingFFTSampleCountTruncated;
				this.Message = message;
			}
		}

		public class AveragingFFTDataLossWindowChangedWarning : Warning {
			public AveragingFFTDataLossWindowChangedWarning(string message) {
				this.Type = Warning.WarningTypes.AveragingFFTDataLossWindowChanged;
				this.Message = message;
			}
		}

		/// <summary>
		/// One value for each nested warning class; the first value, OverlappingHarmonics, is also
		/// the default.
		/// </summary>
		public enum WarningTypes {
			OverlappingHarmonics,
			AveragingFFTDataResetSampleCountChanged,
			AveragingFFTSampleCountTruncated,
			AveragingFFTDataLossWindowChanged,
		}
	}
}

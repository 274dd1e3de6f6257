using System;
using System.IO;
using WCClient.Controls.SoundCapture.Formats;

namespace WCClient.Controls.SoundCapture.Filters {
	public class PcmNormalizerFilter : BufferFilter {
		public override Type RequiredInputFormatType {
			get { return typeof(PcmSoundFormat); }
		}

		public override ISoundFormat OutputFormat {
			get { return InputFormat; }
		}

		protected override void RewriteData(BinaryReader input, BinaryWriter output) {
			var format = (PcmSoundFormat)InputFormat;

			if (format.BitsPerSample == 8)
				Process8Bit(input, output);
			else if (format.BitsPerSample == 16)
				Process16Bit(input, output);
			else
				throw new ArgumentException("Unsupported bits per sample value: " + format.BitsPerSample + ".");
		}

		/// <summary>
		/// Scans every byte for the peak distance from the 128 midpoint, rewinds, then scales each
		/// byte about 128 so the peak distance becomes 127.
		/// </summary>
		private void Process8Bit(BinaryReader input, BinaryWriter output) {
			var inputLength = input.BaseStream.Length;
			int max = 0;

			for (long i = 0; i < inputLength; ++i) {
				var value = input.ReadByte() - 128;

				if (value > max)
					max = value;
				else if (-value > max)
					max = -value;
			}

			input.BaseStream.Seek(0, SeekOrigin.Begin);

			// Silent input would divide by zero, so the same number of midpoint bytes is written
			// instead.
			if (max == 0) {
				for (long i = 0; i < inputLength; ++i)
					output.Write((byte)128);

				return;
			}

			for (long i = 0; i < inputLength; ++i) {
				var value = input.ReadByte();

				// With peak distance 64, value 96 gives 128 + 127 * -32 / 64 = 65.
				output.Write((byte)(128 + 127 * (value - 128) / max));
			}
		}

		private void Process16Bit(BinaryReader input, BinaryWriter output) {
			var inputLength = input.BaseStream.Length / 2;
			int max = 0;

			for (long i = 0; i < inputLength; ++i) {
				var bytes = input.ReadInt16();

				// The peak is the largest magnitude, so negative samples count too.
				if (bytes > max)
					max = bytes;
				else if (-bytes > max)
					max = -bytes;
			}

			input.BaseStream.Seek(0, SeekOrigin.Begin);

			if (max == 0) {
				for (long i = 0; i < inputLength; ++i)
					output.Write((short)0);

				return;
			}

			for (long i = 0; i < inputLength; ++i) {
				var value = input.ReadInt16();

				// Computed in int, so 32767 * 32768 cannot overflow. With peak 16384, sample -8192
				// gives -16383.
				output.Write((short)(32767 * value / max));
			}
		}
	}
}

/*
 * Turns PCM input into RIFF output: data written into the wrapping input stream raises a chunk
 * event, which calls WriteHeader and then copies the chunk to Output. When streaming stops or is
 * suspended, the header's size fields are patched from the byte count and the output position is
 * restored.
 */
using System;
using System.IO;
using WCClient.Controls.SoundCapture.Formats;

namespace WCClient.Controls.SoundCapture.Filters {
	public partial class RiffFilter : SoundFilter {
		private bool headerWritten;
		private InputSplittingStream streamWrapper;
		private BinaryWriter headerWriter;

		public override Stream Input {
			get { return streamWrapper; }
		}

		public override Type RequiredInputFormatType {
			get { return typeof(PcmSoundFormat); }
		}

		public new PcmSoundFormat InputFormat {
			get { return (PcmSoundFormat)base.InputFormat; }
		}

		public override ISoundFormat OutputFormat {
			get { return new RiffSoundFormat(InputFormat); }
		}

		private void streamWrapper_ChunkWritten(object sender, InputSplittingStream.ChunkWrittenEventArgs e) {
			WriteHeader();

			Output.Write(e.Chunk, 0, e.Chunk.Length);
		}

		public override void OnStreamingStoppedSuspended(SoundStreamingStatus streamingStatus) {
			base.OnStreamingStoppedSuspended(streamingStatus);

			if (Output != null) {
				if (headerWriter != null) {
					// Saves the end position after flushing so later chunks still append after the
					// header is patched.
					Output.Flush();
					var pos = Output.Position;

					// Offset 4 holds the data size plus 36 header bytes and offset 40 holds the
					// data size, so 1000 bytes passed writes 1036 and 1000.
					headerWriter.Seek(4, SeekOrigin.Begin);
					headerWriter.Write(streamingStatus.BytesPassed + 36);
					headerWriter.Seek(40, SeekOrigin.Begin);
					headerWriter.Write(streamingStatus.BytesPassed);

					Output.Position = pos;
					Output.Flush();
				}
			}
		}
	}
}

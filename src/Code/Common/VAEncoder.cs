/*
 * Runs an external FFmpeg executable, or for some static converters another given encoder
 * executable, as a child process to probe, transcode and thumbnail media. Synchronous calls start
 * the process, read all of stderr, wait, and judge success by whether the output file exists.
 * Async calls store the job's result object and caller control in fields; the stderr handler then
 * accumulates the log and kills stalled runs, and the exit handler sets Success and raises
 * OnEncodeFinished, marshalled to the caller's UI thread when a control was given. Probing parses
 * FFmpeg's stderr text with regexes and string splits into the VAFile fields, and the async,
 * EncodeVA and thumbnail entry points probe first when infoGathered is false. Static helpers chain
 * two runs through a temporary headerless PCM file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace WCClient.Code.Common
{
	/// <summary>
	/// Instance state is shared between the async start methods and the process event handlers, so
	/// each instance tracks one async job at a time; the static converters use no instance state.
	/// </summary>
	public class VAEncoder
	{
		/// <summary>
		/// Result of the current async job: created by the async start methods, appended to by the
		/// stderr handler, and completed and sent out by the exit handler.
		/// </summary>
		private EncodedVA _encVa;

		/// <summary>
		/// Control whose thread receives OnEncodeFinished; null means the event is raised directly
		/// on the thread that reports process exit.
		/// </summary>
		private Control _caller;

		/// <summary>
		/// Input of the most recent async job.
		/// </summary>
		private VAFile _fileInfo;

		/// <summary>
		/// Count of consecutive stderr events that were not progress lines; reaching 101 kills the
		/// async process, and it is reset after each exit.
		/// </summary>
		private int errcount;

		/// <summary>
		/// Raised once per async job, from Process_Exited, carrying the finished EncodedVA.
		/// </summary>
		public event EncodeFinishedEventHandler OnEncodeFinished;

		public string FFmpegPath { get; set; }

		/// <summary>
		/// Last command line built; each encode method overwrites it before starting a process.
		/// </summary>
		private string Arguments { get; set; }

		/// <summary>
		/// Raises the event on the current thread; with no subscribers it does nothing.
		/// </summary>
		protected virtual void DoEncodeFinished(EncodeFinishedEventArgs e)
		{
			if (this.OnEncodeFinished != null)
			{
				this.OnEncodeFinished(this, e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public VAEncoder()
		{
			// Everything starts empty. FFmpegPath must be set before any instance method starts a
			// process: the synchronous runner turns a failed start into an empty log, and the
			// async runner does not catch it.
			this._fileInfo = null;
			this._encVa = null;
			this.errcount = 0;
			this._caller = null;
		}

		/// <summary>
		/// 将媒体文件按照指定的命令进行转码
		/// </summary>
		/// <param name="input">需要转码的媒体文件</param>
		/// <param name="encodingCommand">媒体编码指令</param>
		/// <param name="outputFile">转码文件的保存路径</param>
        /// <param name="getVideoThumbnail">转码完成之后，是否创建视频缩略图</param>
		/// <returns>转码结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public EncodedVA EncodeVideo(VAFile input, string encodingCommand, string outputFile,bool getVideoThumbnail)
		{
			EncodedVA encodedVA = new EncodedVA();
			// -y lets FFmpeg overwrite an existing output. For example, input a.mov, command "-c:v
			// libx264" and output b.mp4 give -y -i "a.mov" -c:v libx264 "b.mp4".
			this.Arguments = string.Format(" -y -i \"{0}\" {1} \"{2}\"", input.Path, encodingCommand, outputFile);
			string output = this.ProcessExecute(this.Arguments);
			encodedVA.EncodingLog = output;
			encodedVA.EncodedVideoPath = outputFile;
			// Success is judged only by the output file existing; the exit code is not read on
			// this path.
			if (File.Exists(outputFile))
			{
				encodedVA.Success = true;
				if (getVideoThumbnail)
				{
					// The thumbnail sits beside the output, e.g. out.mp4 gives out.mp4.jpg, and
					// ThumbnailPath stays unset if it could not be made.
					string thumbnailPath = outputFile + ".jpg";
					if (this.GetVideoThumbnail(input, thumbnailPath))
					{
						encodedVA.ThumbnailPath = thumbnailPath;
					}
				}
			}
			else
			{
				encodedVA.Success = false;
			}
			return encodedVA;
		}

		/// <summary>
		/// 将音视频文件按照指定的命令进行异步转码
		/// </summary>
		/// <param name="input">需要转码的媒体文件</param>
		/// <param name="encodingCommand">媒体编码指令</param>
		/// <param name="outputFile">转码文件的保存路径</param>
		/// <param name="threadCount">线程数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EncodeVAAsync(VAFile input, string encodingCommand, string outputFile, int threadCount)
		{
			this.EncodeVAAsync(input, encodingCommand, outputFile, null, threadCount);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EncodeVAAsync(VAFile input, string encodingCommand, string outputFile, Control caller, int threadCount)
		{
			// Probing first fills the input's fields before the job starts; it runs a separate
			// synchronous FFmpeg process.
			if (!input.infoGathered)
			{
				this.GetVideoInfo(input);
			}
			// The event handlers read these fields once the process runs, so a second async call
			// on this instance before the first exits replaces the state the first job reports
			// through.
			this._encVa = new EncodedVA();
			this._encVa.EncodedVideoPath = outputFile;
			this._caller = caller;
			this._fileInfo = input;
			// With one thread no -threads option is passed and FFmpeg chooses; otherwise, e.g., 4
			// gives -threads 4 before the command. Unlike the synchronous methods, no -y is added.
			if (threadCount.Equals(1))
			{
				this.Arguments = string.Format(" -i \"{0}\" {1} \"{2}\"", input.Path, encodingCommand, outputFile);
			}
			else
			{
				this.Arguments = string.Format(" -i \"{0}\" -threads {1} {2} \"{3}\"", new object[]
				{
					input.Path,
					threadCount.ToString(),
					encodingCommand,
					outputFile
				});
			}
			this.ProcessExecuteAsync(this.Arguments);
		}

        /// <summary>
        /// 将音视频文件按照指定的命令进行异步转码
        /// </summary>
        /// <param name="input">需要转码的媒体文件</param>
        /// <param name="outputFile">转码文件的保存路径</param>
        /// <param name="threadCount">线程数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EncodeVAAsyncAutoCommand(VAFile input, string outputFile, int threadCount)
		{
			this.EncodeVAAsyncAutoCommand(input, outputFile, null, threadCount);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EncodeVAAsyncAutoCommand(VAFile input, string outputFile, Control caller, int threadCount)
		{
			if (!input.infoGathered)
			{
				this.GetVideoInfo(input);
			}
			// A zero video bit rate means probing found none, so one is picked from the height.
			// For example, 720 rows falls under 800 and gets 5000, 1080 gets 8000, and an unknown
			// height of 0 gets 400. The values are written back into the input.
			if (input.VideoBitRate == 0.0)
			{
				int height = input.Height;
				if (height < 180)
				{
					input.VideoBitRate = 400.0;
				}
				else if (height < 260)
				{
					input.VideoBitRate = 1000.0;
				}
				else if (height < 400)
				{
					input.VideoBitRate = 2000.0;
				}
				else if (height < 800)
				{
					input.VideoBitRate = 5000.0;
				}
				else
				{
					input.VideoBitRate = 8000.0;
				}
			}
			// Audio falls back to 128 the same way when none was parsed.
			if (input.AudioBitRate == 0.0)
			{
				input.AudioBitRate = 128.0;
			}
			// Rates are in kilobits: threads 2 with 5000 and 128 give -threads 2 -b:v 5000k -b:a
			// 128k. Here -threads is passed even for 1.
			string encodingOptions = string.Format("-threads {0} -b:v {1} -b:a {2}", threadCount.ToString(), input.VideoBitRate.ToString() + "k", input.AudioBitRate.ToString() + "k");
			this._encVa = new EncodedVA();
			this._encVa.EncodedVideoPath = outputFile;
			this._caller = caller;
			this._fileInfo = input;
			this.Arguments = string.Format(" -i \"{0}\" {1} \"{2}\"", input.Path, encodingOptions, outputFile);
			this.ProcessExecuteAsync(this.Arguments);
		}

        /// <summary>
        /// 内部使用：异步启动FFmpeg进程并监视其输出
        /// </summary>
        /// <param name="args">参数串</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessExecuteAsync(string args)
		{
            // Only stderr is redirected because FFmpeg writes its progress and log there; stdout
            // is not captured.
            ProcessStartInfo startInfo = new ProcessStartInfo(this.FFmpegPath, args);
			startInfo.UseShellExecute = false;
			startInfo.CreateNoWindow = true;
			startInfo.RedirectStandardOutput = false;
			startInfo.RedirectStandardError = true;
            Process process = new Process();
			process.StartInfo = startInfo;
			// Needed for Exited to fire; both handlers then run on pool threads, not the caller's
			// thread.
			process.EnableRaisingEvents = true;
			process.ErrorDataReceived += this.Process_ErrorDataReceived;
			process.Exited += this.Process_Exited;
			process.Start();
			// Asynchronous reading must start after Start; the Process object is closed in
			// Process_Exited, not here.
			process.BeginErrorReadLine();
		}

        /// <summary>
		/// 将媒体文件按照指定的命令进行转码
		/// </summary>
		/// <param name="input">需要转码的媒体文件</param>
		/// <param name="encodingCommand">媒体编码指令</param>
		/// <param name="outputFile">转码文件的保存路径</param>
		/// <returns>转码结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public EncodedVA EncodeVA(VAFile input, string encodingCommand, string outputFile)
		{
			// Unlike EncodeVideo, this path probes the input first and never makes a thumbnail.
			if (!input.infoGathered)
			{
				this.GetVideoInfo(input);
			}
			EncodedVA encodedVA = new EncodedVA();
			this.Arguments = string.Format(" -y -i \"{0}\" {1} \"{2}\"", input.Path, encodingCommand, outputFile);
			string output = this.ProcessExecute(this.Arguments);
			encodedVA.EncodingLog = output;
			encodedVA.EncodedVideoPath = outputFile;
			if (File.Exists(outputFile))
			{
				encodedVA.Success = true;
			}
			else
			{
				encodedVA.Success = false;
			}
			return encodedVA;
		}

        /// <summary>
		/// 音频转换MP3格式为PCM格式
		/// </summary>
		/// <param name="inputfile">需要转码的媒体文件</param>
		/// <param name="outfile">转码文件的保存路径</param>
		/// <param name="codec">编码器可执行文件路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ConvertMp3ToPcm(string inputfile, string outfile, string codec)
		{
			// Output is raw headerless samples: signed 16-bit little-endian, 24000 Hz, one
			// channel. The other PCM converters read and write this same layout, so they must
			// change together.
			string cmd = string.Format(" -i \"{0}\" -f s16le -ar 24000 -ac 1 -acodec pcm_s16le \"{1}\"", inputfile, outfile);
			VAEncoder.ProcessExecute(cmd, codec);
			// The result is whether the output file exists, so a file left from an earlier run
			// also counts as success; no -y is passed here.
			return File.Exists(outfile);
		}

        /// <summary>
		/// 音频转换PCM格式为wave格式
		/// </summary>
		/// <param name="inputfile">需要转码的媒体文件</param>
		/// <param name="outfile">转码文件的保存路径</param>
		/// <param name="codec">编码器可执行文件路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ConvertPcmToWav(string inputfile, string outfile, string codec)
		{
			// Raw PCM has no header, so the sample format, rate and channel count must come before
			// -i to tell FFmpeg how to read it.
			string cmd = string.Format(" -f s16le -ar 24000 -ac 1 -i \"{0}\" \"{1}\"", inputfile, outfile);
			VAEncoder.ProcessExecute(cmd, codec);
			return File.Exists(outfile);
		}

        /// <summary>
		/// 音频转换PCM格式为SILK格式
		/// </summary>
		/// <param name="inputfile">需要转码的媒体文件</param>
		/// <param name="outfile">转码文件的保存路径</param>
		/// <param name="codec">编码器可执行文件路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ConvertPcmToSilk(string inputfile, string outfile, string codec)
		{
			// Arguments follow the SILK encoder's order of input, then output, then a flag; codec
			// is that encoder's executable, not FFmpeg.
			string cmd = string.Format("\"{0}\" \"{1}\" -tencent", inputfile, outfile);
			VAEncoder.ProcessExecute(cmd, codec);
			return File.Exists(outfile);
		}

        /// <summary>
		/// 音频转换SILK格式为PCM格式
		/// </summary>
		/// <param name="inputfile">需要转码的媒体文件</param>
		/// <param name="outfile">转码文件的保存路径</param>
		/// <param name="codec">解码器可执行文件路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ConvertSilkToPcm(string inputfile, string outfile, string codec)
		{
			// The decoder is told to write 24000 Hz so its PCM matches what ConvertPcmToMp3
			// assumes.
			string cmd = string.Format("\"{0}\" \"{1}\" -Fs_API 24000", inputfile, outfile);
			VAEncoder.ProcessExecute(cmd, codec);
			return File.Exists(outfile);
		}

        /// <summary>
		/// 音频转换PCM格式为MP3格式
		/// </summary>
		/// <param name="inputfile">需要转码的媒体文件</param>
		/// <param name="outfile">转码文件的保存路径</param>
		/// <param name="codec">编码器可执行文件路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ConvertPcmToMp3(string inputfile, string outfile, string codec)
		{
			// -y overwrites an existing MP3; the input layout matches the other PCM steps.
			string cmd = string.Format(" -y -f s16le -ar 24000 -ac 1 -i \"{0}\" \"{1}\"", inputfile, outfile);
			VAEncoder.ProcessExecute(cmd, codec);
			return File.Exists(outfile);
		}

        /// <summary>
        /// 音频转换MP3格式为SILK格式
        /// </summary>
        /// <param name="inputfile">需要转码的媒体文件</param>
        /// <param name="outfile">转码文件的保存路径</param>
        /// <param name="ffmpeg">FFmpeg路径</param>
        /// <param name="silk_v3_encoder">SILK格式编码器Encoder.exe路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ConvertMp3ToSilk(string inputfile, string outfile, string ffmpeg, string silk_v3_encoder)
		{
			bool result;
			try
			{
				// Both executables are checked up front, so a missing tool gives false without
				// starting any process.
				if (!File.Exists(ffmpeg) || !File.Exists(silk_v3_encoder))
				{
					result = false;
					return result;
				}
				// The temporary PCM name is the first 8 hex digits of a new GUID, e.g.
				// 3f2a9c1e.pcm, relative to the current working directory.
				string pcmFile = Guid.NewGuid().ToString("N").Substring(0, 8) + ".pcm";
				if (!VAEncoder.ConvertMp3ToPcm(inputfile, pcmFile, ffmpeg))
				{
					result = false;
				}
				else
				{
					// The second step reads the PCM file the first step wrote, so the order cannot
					// change.
					if (!VAEncoder.ConvertPcmToSilk(pcmFile, outfile, silk_v3_encoder))
					{
						result = false;
						return result;
					}
					if (File.Exists(pcmFile))
					{
						File.Delete(pcmFile);
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				// Any exception, such as a file that cannot be deleted, makes the result false.
				Console.WriteLine(ex.ToString());
				result = false;
			}
			return result;
		}

        /// <summary>
        /// 音频转换SILK格式为MP3格式
        /// </summary>
        /// <param name="inputfile">需要转码的媒体文件</param>
        /// <param name="outfile">转码文件的保存路径</param>
        /// <param name="ffmpeg">FFmpeg路径</param>
        /// <param name="silk_v3_decoder">SILK格式解码器decoder.exe路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ConvertSilkToMp3(string inputfile, string outfile, string ffmpeg, string silk_v3_decoder)
		{
			bool result;
			try
			{
				if (!File.Exists(ffmpeg) || !File.Exists(silk_v3_decoder))
				{
					result = false;
					return result;
				}
				string pcmFile = Guid.NewGuid().ToString("N").Substring(0, 8) + ".pcm";
				// Same two-step chain as ConvertMp3ToSilk in reverse: the decoder writes the
				// temporary PCM, then FFmpeg encodes it to MP3.
				if (!VAEncoder.ConvertSilkToPcm(inputfile, pcmFile, silk_v3_decoder))
				{
					result = false;
				}
				else
				{
					if (!VAEncoder.ConvertPcmToMp3(pcmFile, outfile, ffmpeg))
					{
						result = false;
						return result;
					}
					if (File.Exists(pcmFile))
					{
						File.Delete(pcmFile);
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
				result = false;
			}
			return result;
		}

        /// <summary>
        /// 音频转换MP3格式为WAV格式
        /// </summary>
        /// <param name="inputfile">需要转码的媒体文件</param>
        /// <param name="outfile">转码文件的保存路径</param>
        /// <param name="pcmfile">临时文件</param>
        /// <param name="ffmpeg">FFmpeg路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ConvertMp3ToWav(string inputfile, string outfile, string pcmfile, string ffmpeg)
		{
            bool result;
            try
			{
				if (!File.Exists(ffmpeg))
				{
					result = false;
				}
				else
				{
					// Old output and temp files are removed first, because each step reports
					// success only by whether its output file exists.
					if (File.Exists(outfile))
					{
						File.Delete(outfile);
					}
					if (File.Exists(pcmfile))
					{
						File.Delete(pcmfile);
					}
					// Here the caller chooses the pcmfile, unlike the SILK chains that make their
					// own name.
					if (!VAEncoder.ConvertMp3ToPcm(inputfile, pcmfile, ffmpeg))
					{
						result = false;
						return result;
					}
					if (!VAEncoder.ConvertPcmToWav(pcmfile, outfile, ffmpeg))
					{
						result = false;
					}
					else
					{
						if (File.Exists(pcmfile))
						{
							File.Delete(pcmfile);
						}
						result = true;
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("convert caused an exception:" + ex.ToString());
				result = false;
			}
			return result;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			// Each non-null line is appended to the job's log, so EncodingLog holds the full
			// stderr text when the finish event fires.
			if (e.Data != null)
			{
                this._encVa.EncodingLog = string.Concat(new string[]
				{
					this._encVa.EncodingLog,
					e.Data,
					Environment.NewLine
				});
				if (!(e.Data.StartsWith("frame=") || e.Data.StartsWith("size=")))
				{
					this.errcount++;
				}
				else
				{
					this.errcount = 0;
				}
			}
			else
			{
				this.errcount++;
			}
			// The job is killed once more than 100 stderr events in a row are neither a "frame="
			// or "size=" progress line nor real data. Each progress line resets the count to 0, and a null
			// event (end of stream) also counts.
			if (this.errcount > 100)
			{
				Process process = (Process)sender;
				try
				{
					// Kill can throw if the process already exited; that is ignored, and the exit
					// handler still runs.
					process.Kill();
				}
				catch
				{
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void Process_Exited(object sender, EventArgs e)
		{
			Process process = (Process)sender;
			try
			{
				// Success needs both a zero exit code and an existing output file, so a killed run
				// or a failed write counts as failure.
				int exitCode = process.ExitCode;
				bool outputExists = File.Exists(this._encVa.EncodedVideoPath);
				this._encVa.Success = (exitCode.Equals(0) && outputExists);
				EncodeFinishedEventArgs arg = new EncodeFinishedEventArgs();
				arg.EncodedVAInfo = this._encVa;
				// With a control, the event is queued onto its UI thread through BeginInvoke and
				// the control is passed as the sender. Without one, handlers run on this pool
				// thread with the encoder as sender.
				if (this._caller != null)
				{
	                this._caller.BeginInvoke(new EncodeFinishedEventHandler(this.OnEncodeFinished.Invoke), new object[]
					{
						this._caller,
						arg
					});
				}
				else
				{
					this.DoEncodeFinished(arg);
				}
				// The counter is cleared so a later job on this instance starts from zero.
				this.errcount = 0;
			}
			catch
			{
			}
			// Closing here frees the process handle; it runs even when reporting threw.
			process.Close();
		}

		/// <summary>
		/// 创建视频缩略图
		/// </summary>
		/// <param name="input">输入的视频文件</param>
		/// <param name="saveThumbnailTo">缩略图保存的路径</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetVideoThumbnail(VAFile input, string saveThumbnailTo)
		{
			bool result;
			if (!input.infoGathered)
			{
				this.GetVideoInfo(input);
			}
			// The frame is taken a third of the way in, rounded to whole seconds: 100 s gives
			// 33.33 and then 33. Math.Round rounds halves to even, so any duration of 1.5 s or
			// less, or an unknown one of 0, gives 0, which is raised to 1.
			TimeSpan duration = TimeSpan.FromTicks(input.Duration.Ticks / 3L);
			int seekSeconds = (int)Math.Round(duration.TotalSeconds, 0);
			if (seekSeconds.Equals(0))
			{
				seekSeconds = 1;
			}
			// Arguments are indexed, so {2} is the seek time and {1} the image path. -t 0.001
			// keeps the output to a single image, and -y overwrites an older one.
			string text = string.Format(" -i \"{0}\" -y -f image2 -t 0.001 -ss {2}  \"{1}\" ", input.Path, saveThumbnailTo, seekSeconds);
			text = this.ProcessExecute(text);
			if (File.Exists(saveThumbnailTo))
			{
				result = true;
				return result;
			}
			// If the first seek produced no file, for instance because it lay past the real end,
			// one retry is made at 1 second.
			text = string.Format(" -i \"{0}\" -y -f image2 -t 0.001 -ss {2}  \"{1}\" ", input.Path, saveThumbnailTo, 1);
			text = this.ProcessExecute(text);
			if (File.Exists(saveThumbnailTo))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

        /// <summary>
        /// 内部使用：启动FFmpeg进程并根据传入的指令行参数执行它
        /// </summary>
        /// <param name="args">参数串</param>
        /// <returns>进程的标准错误输出转换的字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string ProcessExecute(string args)
		{
			// Both streams are redirected so no console output appears; only stderr is read and
			// returned.
			ProcessStartInfo processStartInfo = new ProcessStartInfo(this.FFmpegPath, args);
			processStartInfo.UseShellExecute = false;
			processStartInfo.CreateNoWindow = true;
			processStartInfo.RedirectStandardOutput = true;
			processStartInfo.RedirectStandardError = true;

			string result;
			try
			{
				Process process = Process.Start(processStartInfo);
				// Stderr is read to the end before waiting, so FFmpeg cannot block on a full
				// stderr pipe while this thread waits for it to exit.
				string errorOutput = process.StandardError.ReadToEnd();
				process.WaitForExit();
				process.Close();
				result=errorOutput;
			}
			catch (Exception)
			{
				// A start failure, such as an unset or missing FFmpegPath, yields an empty string
				// rather than an exception.
				result = string.Empty;
			}
            return result;
		}

		/// <summary>
		/// 内部使用：启动一个进程并根据传入的指令行参数执行它
		/// </summary>
		/// <param name="args">参数串</param>
		/// <param name="fileName">启动进程的可执行文件名</param>
		/// <returns>进程的标准错误输出转换的字符串</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ProcessExecute(string args, string fileName)
		{
			// Same as the instance runner but launches any given executable; the static converters
			// pass FFmpeg or a SILK tool here.
			ProcessStartInfo processStartInfo = new ProcessStartInfo(fileName, args);
			processStartInfo.UseShellExecute = false;
			processStartInfo.CreateNoWindow = true;
			processStartInfo.RedirectStandardOutput = true;
			processStartInfo.RedirectStandardError = true;
			string result;
			try
			{
				Process process = Process.Start(processStartInfo);
				string errorOutput = process.StandardError.ReadToEnd();
				process.WaitForExit();
				process.Close();
				result = errorOutput;
			}
			catch (Exception)
			{
				result = string.Empty;
			}
			return result;
		}

        /// <summary>
		/// 内部使用：获取视频文件的基本信息
		/// </summary>
		/// <param name="input">视频文件</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void GetVideoInfo(VAFile input)
		{
			// No output file is given, so FFmpeg only prints the input's description to stderr,
			// and everything below is parsed from that text alone.
			string args = string.Format(" -hide_banner -i \"{0}\"", input.Path);
			string rawInfo = this.ProcessExecute(args);
			// Order matters: the raw audio and video stream lines are parsed before the values
			// derived from them, frame rate comes from the video line, and total frames need both
			// duration and frame rate.
			input.RawInfo = rawInfo;
			input.Duration = this.ParseDuration(input.RawInfo);
			input.BitRate = this.ParseBitRate(input.RawInfo);
			input.RawAudioFormat = this.ParseRawAudioFormat(input.RawInfo);
			input.AudioFormat = this.ParseAudioFormat(input.RawAudioFormat);
			input.RawVideoFormat = this.ParseRawVideoFormat(input.RawInfo);
			input.VideoFormat = this.ParseVideoFormat(input.RawVideoFormat);
			input.Width = this.ParseWidth(input.RawInfo);
			input.Height = this.ParseHeight(input.RawInfo);
			input.FrameRate = this.ParseFrameRate(input.RawVideoFormat);
			input.TotalFrames = this.CalculateTotalFrames(input.Duration, input.FrameRate);
			input.AudioBitRate = this.ParseAudioBitRate(input.RawAudioFormat);
			input.VideoBitRate = this.ParseVideoBitRate(input.RawVideoFormat);
			// Set last, so callers skip probing only once every field has been filled.
			input.infoGathered = true;
		}

		/// <summary>
		/// 内部使用：从FFMpeg输出的信息中提取视频的长度
		/// </summary>
		/// <param name="rawInfo">FFMpeg输出的信息</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private TimeSpan ParseDuration(string rawInfo)
		{
			// The lookbehind finds the text after "Duration: ", e.g. 00:01:23.45; if nothing
			// matches, the result is zero.
			Regex regex = new Regex("(?<=Duration:\\s)(\\d+\\:\\d+\\:\\d+\\.\\d+)", RegexOptions.Compiled);
			Match match = regex.Match(rawInfo);
			bool success = match.Success;
			TimeSpan result;
			if (success)
			{
				string value = match.Groups[1].Value;
				string[] parts = value.Split(new char[]
				{
					':',
					'.'
				});
				if (parts.Length == 4)
				{
                    // The four parts become hours, minutes, seconds, and the last as the
                    // millisecond argument, e.g. 01:02:03.xx gives 1 h 2 min 3 s plus that last
                    // part.
                    result = new TimeSpan(0, Convert.ToInt16(parts[0]), Convert.ToInt16(parts[1]), Convert.ToInt16(parts[2]), Convert.ToInt16(parts[3]));
				}
				else
				{
					result = new TimeSpan(0L);
				}
			}
			else
			{
				result = new TimeSpan(0L);
			}
			return result;
		}

		/// <summary>
		/// 内部使用：从FFMpeg输出的信息中提取媒体文件的比特率
		/// </summary>
		/// <param name="rawInfo">FFMpeg输出的信息</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private double ParseBitRate(string rawInfo)
		{
			// Only the leading digits after "bitrate: " are kept, e.g. bitrate: 1411 kb/s gives
			// 1411; no match leaves 0.
			Regex regex = new Regex("(?<=bitrate:\\s)(\\d+)", RegexOptions.Compiled);
			Match match = regex.Match(rawInfo);
			double result = 0.0;
			if (match.Success)
			{
				double.TryParse(match.Groups[1].Value, out result);
			}
			return result;
		}

		/// <summary>
		/// 内部使用：从FFMpeg输出的信息中提取音频的格式描述
		/// </summary>
		/// <param name="rawInfo">FFMpeg输出的信息</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseRawAudioFormat(string rawInfo)
		{
			// Multiline lets $ end at each line, so the match is the rest of the first Stream line
			// containing Audio, e.g. #0:1: Audio: aac, 44100 Hz, stereo, fltp, 128 kb/s. No audio
			// stream gives an empty string.
			Regex regex = new Regex("(?<=Stream\\s).+Audio.+$", RegexOptions.Compiled | RegexOptions.Multiline);
			Match match = regex.Match(rawInfo);
			string result;
			if (!match.Success)
			{
				result = string.Empty;
			}
			else
			{
				string value = match.Value;
				string oldValue = "#\\d+(.+\\[\\d+\\])*:";
				result = value.Replace(oldValue, "");
			}
			return result;
		}

		/// <summary>
		/// 内部使用：格式化音频格式描述，提炼出关键信息
		/// </summary>
		/// <param name="rawFormat">音频的格式描述</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseAudioFormat(string rawFormat)
		{
			// Split always yields at least one element, so parts[0] exists even for an empty
			// description.
			string[] parts = rawFormat.Split(new string[]
			{
				","
			}, StringSplitOptions.None);
			parts[0] = parts[0].Replace("#\\d+(.+\\[\\d+\\])*:", "");
			// The result is the text before the first comma, the part of the stream line that
			// names the codec.
			return parts[0];
		}

		/// <summary>
		/// 内部使用：从FFMpeg输出的信息中提取视频媒体的内容描述
		/// </summary>
		/// <param name="rawInfo">FFMpeg输出的信息</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseRawVideoFormat(string rawInfo)
		{
			// Works like the audio version but takes the first Stream line containing Video, which
			// later supplies frame rate and video bit rate.
			Regex regex = new Regex("(?<=Stream\\s).+Video.+$", RegexOptions.Compiled | RegexOptions.Multiline);
			Match match = regex.Match(rawInfo);
			string result;
			if (!match.Success)
			{
				result = string.Empty;
			}
			else
			{
				string value = match.Value;
				string oldValue = "#\\d+(.+\\[\\d+\\])*:";
                result = value.Replace(oldValue, "");
			}
			return result;
		}

		/// <summary>
		/// 内部使用：格式化视频格式描述，提炼出关键信息
		/// </summary>
		/// <param name="rawFormat">视频的格式描述</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseVideoFormat(string rawFormat)
		{
			// Split always yields at least one element, so parts[0] exists even for an empty
			// description.
			string[] parts = rawFormat.Split(new string[]
			{
				","
			}, StringSplitOptions.None);
			parts[0] = parts[0].Replace("#\\d+(.+\\[\\d+\\])*:", "");
			// Returns the text before the first comma, the part naming the video codec.
			return parts[0];
		}

		/// <summary>
		/// 内部使用：从FFMpeg输出的信息中提炼宽度信息
		/// </summary>
		/// <param name="rawInfo">FFMpeg输出的信息</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private int ParseWidth(string rawInfo)
		{
			// Finds the first ", WIDTHxHEIGHT" in the whole probe text, e.g. ", 1920x1080" gives
			// 1920. Group 1 is the width and the lookahead's group 2 the height, which ParseHeight
			// reads from the same pattern.
			Regex regex = new Regex("(?<=,\\s)(\\d+)(?=x(\\d+))", RegexOptions.Compiled);
			Match match = regex.Match(rawInfo);
			int result = 0;
			if (match.Success)
			{
				int.TryParse(match.Groups[1].Value, out result);
			}
			return result;
		}

		/// <summary>
		/// 内部使用：从FFMpeg输出的信息中提炼高度信息
		/// </summary>
		/// <param name="rawInfo">FFMpeg输出的信息</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private int ParseHeight(string rawInfo)
		{
			Regex regex = new Regex("(?<=,\\s)(\\d+)(?=x(\\d+))", RegexOptions.Compiled);
			Match match = regex.Match(rawInfo);
			int result = 0;
			if (match.Success)
			{
				// .NET keeps groups captured inside a lookahead, so group 2 holds the height, e.g.
				// 1080. No match leaves 0, which steers the bit-rate choice in
				// EncodeVAAsyncAutoCommand to 400.
				int.TryParse(match.Groups[2].Value, out result);
			}
			return result;
		}

		/// <summary>
		/// 内部使用：从视频格式描述，提炼视频帧率信息
		/// </summary>
		/// <param name="rawFormat">视频的格式描述</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private double ParseFrameRate(string rawFormat)
		{
			string[] parts = rawFormat.Split(new string[]
			{
				","
			}, StringSplitOptions.None);
			double result = 0.0;
			// The first field naming fps or tbr wins, with fps tested first in each field. For
			// example, " 29.97 fps" becomes 29.97, and " 1k tbr" becomes 1000 because k is
			// replaced by 000; no such field leaves 0.
			foreach (string item in parts)
			{
				if (item.ToLower().Contains("fps"))
				{
					double.TryParse(item.ToLower().Replace("fps", "").Replace("k", "000").Trim(), out result);
					break;
				}
				if (item.ToLower().Contains("tbr"))
				{
					double.TryParse(item.ToLower().Replace("tbr", "").Replace("k", "000").Trim(), out result);
					break;
				}
			}
			return result;
		}

        /// <summary>
        /// 内部使用：从音频格式描述，提炼音频比特率信息
        /// </summary>
        /// <param name="rawFormat">音频的格式描述</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private double ParseAudioBitRate(string rawFormat)
		{
			string[] parts = rawFormat.Split(new string[]
			{
				","
			}, StringSplitOptions.None);
			double result = 0.0;
			// The first field containing kb/s is read, e.g. " 128 kb/s" gives 128. If the
			// remaining text is not a number the result stays 0, which EncodeVAAsyncAutoCommand
			// treats as unknown.
			foreach (string item in parts)
			{
				if (item.ToLower().Contains("kb/s"))
				{
					double.TryParse(item.ToLower().Replace("kb/s", "").Replace("k", "000").Trim(), out result);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// 内部使用：从视频格式描述，提炼视频比特率信息
		/// </summary>
		/// <param name="rawFormat">视频的格式描述</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private double ParseVideoBitRate(string rawFormat)
		{
			string[] parts = rawFormat.Split(new string[]
			{
				","
			}, StringSplitOptions.None);
			double result = 0.0;
			foreach (string item in parts)
			{
				// Same rule as the audio version, applied to the video stream line, e.g. " 2500
				// kb/s" gives 2500.
				if (item.ToLower().Contains("kb/s"))
				{
					double.TryParse(item.ToLower().Replace("kb/s", "").Replace("k", "000").Trim(), out result);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// 内部使用：根据时长和帧率计算总帧数
		/// </summary>
		/// <param name="duration">媒体时长</param>
		/// <param name="frameRate">帧率</param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private long CalculateTotalFrames(TimeSpan duration, double frameRate)
		{
			// Seconds times frames per second, rounded: 90 s at 25 fps gives 2250, and an unknown
			// duration or frame rate of 0 gives 0.
			return (long)Math.Round(duration.TotalSeconds * frameRate, 0);
		}
	}
}

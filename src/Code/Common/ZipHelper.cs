/*
 * Wraps SharpZipLib to build and read zip archives and to bzip2-compress streams, files, byte
 * arrays and strings. The zip methods write entries through ZipOutputStream or read them back
 * through ZipInputStream. The two directory extractors skip any entry whose resolved path leaves
 * the target folder, using IsInsideDirectory. Every bzip2 path and the single-entry zip stream
 * path funnel their bytes through Copy, which moves data in 4096-byte chunks. The string helpers
 * chain UTF-16 encoding, bzip2 and Base64, so Compress(string) and DeCompress(string) are exact
 * inverses of each other.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Checksum;
using System.Text;

namespace WCClient.Code.Common
{
    /// <summary>
    /// All members are static and no fields exist, so calls share no state and need no set-up
    /// order; each method opens and disposes its own streams.
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <returns></returns>
        public static bool ZipFile(string zipfile, string[] tozipfiles, string dir)
        {
            bool result = false;
            // Trailing backslashes are removed so the later Replace of dir plus one backslash
            // matches exactly one separator.
            dir = dir.TrimEnd(new char[] { '\\' });
            try
            {
                // The archive file is created or truncated before any input file is opened, so a
                // missing input leaves a partial archive behind when the exception propagates.
                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipfile)))
                {
                    // Level 9 is the strongest deflate setting and is fixed for this overload.
                    s.SetLevel(9);
                    // A null or empty list still yields a valid archive with no entries, and the
                    // method returns true.
                    if (tozipfiles != null && tozipfiles.Length > 0)
                    {
                        foreach (string file in tozipfiles)
                        {
                            FileInfo fi = new FileInfo(file);
                            byte[] buffer = new byte[4096];
                            // The entry name is the file path relative to dir, e.g. dir "C:\data\"
                            // trimmed to "C:\data" and file "C:\data\sub\a.txt" give entry
                            // "sub\a.txt"; a file outside dir keeps its full path as the entry
                            // name.
                            ZipEntry entry = new ZipEntry(file.Replace(dir + @"\", ""));
                            // Keeps the source modification time in the archive so extraction can
                            // restore it.
                            entry.DateTime = fi.LastWriteTime;
                            s.PutNextEntry(entry); //写入条目

                            using (FileStream fs = File.OpenRead(file))
                            {
                                int sourceBytes;
                                do
                                {
                                    // The loop ends on the read that returns 0; that final Write
                                    // of zero bytes adds nothing to the entry.
                                    sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                    s.Write(buffer, 0, sourceBytes);
                                } while (sourceBytes > 0);
                            }
                        }
                    }
                    // Finish writes the central directory; without it the archive cannot be
                    // opened.
                    s.Finish();
                    s.Close();
                }
                // Only reached when every file was written; any failure is rethrown instead of
                // returning false.
                result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 解压功能(解压压缩文件到指定目录)
        /// </summary>
        /// <param name="zipfile">待解压的文件(含物理路径)</param>
        /// <param name="unzipto">指定解压目标目录</param>
        /// <returns></returns>
        public static bool UnZipFile(string zipfile, string unzipto)
        {
            bool result = false;
            try
            {
                // Entries are read sequentially, so each entry's data must be fully consumed from
                // s before GetNextEntry moves on.
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipfile)))
                {
                    ZipEntry entry;
                    // Declared outside the loop but reassigned for every named entry before use.
                    string currentfile = "";
                    while ((entry = s.GetNextEntry()) != null)
                    {
                        string currentdir = unzipto;

                        //如果目标目录不存在，则创建。
                        if (!Directory.Exists(unzipto))
                        {
                            // The target directory is created lazily, so an archive with no
                            // entries leaves no folder behind.
                            Directory.CreateDirectory(unzipto);
                        }

                        string getfilename = entry.Name;

                        // Entries with an empty name are skipped entirely.
                        if (!string.IsNullOrEmpty(getfilename))
                        {
                            currentfile = Path.Combine(currentdir, getfilename);
                            // Entries whose combined path resolves outside unzipto, such as
                            // "..\x.txt", are silently skipped rather than failing the whole
                            // extraction.
                            if (!IsInsideDirectory(currentdir, currentfile))
                            {
                                continue;
                            }
                            if (entry.IsDirectory)
                            {
                                // Directory entries only create the folder; they carry no data to
                                // copy.
                                Directory.CreateDirectory(currentfile);
                                continue;
                            }
                            FileInfo fi = new FileInfo(currentfile);
                            if (!Directory.Exists(fi.DirectoryName))
                            {
                                // Creates parent folders for entries whose directory entry is
                                // absent or comes later in the archive.
                                Directory.CreateDirectory(fi.DirectoryName);
                            }

                            if (File.Exists(currentfile))
                            {
                                // Any attribute other than Normal, such as read-only, is cleared
                                // so File.Create can overwrite the existing file.
                                if (File.GetAttributes(currentfile) != FileAttributes.Normal) File.SetAttributes(currentfile, FileAttributes.Normal);
                            }

                            using (FileStream fs = File.Create(currentfile))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // Read returns data for the current entry only and returns 0
                                    // at the end of that entry, which ends the copy.
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        fs.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                fs.Flush();
                                // The file is closed before its write time is set, so no later
                                // write to it changes the restored timestamp.
                                fs.Close();
                                //写入之后在修改(写入还原文件修改日期)
                                File.SetLastWriteTime(currentfile, entry.DateTime);
                            }
                        }
                    }
                    s.Close();
                    // True is returned only after all entries are processed; exceptions are
                    // rethrown, so false never escapes.
                    result = true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 压缩文件为Zip格式，可在.NET下直接打开
        /// </summary>
        /// <param name="fileToZip">待压缩的文件路径</param>
        /// <param name="zipedFile">压缩后生成的压缩文件路径</param>
        /// <param name="compressionLevel">压缩级别，压缩级别为0-9  
        /// 0:不压缩，仅打包；1：压缩级别最低，压缩比最小，压缩速度最快...9：压缩级别最高，压缩比最大，压缩速度最慢</param>
        /// <param name="blockSize">每次写入文件的缓冲区大小,设置为4K(4096)、8K(8192)或16K(16384)大小</param>
        public static void ZipFile(string fileToZip, string zipedFile, int compressionLevel, int blockSize)
        {
            //如果文件没有找到，则报错
            if (!File.Exists(fileToZip))
            {
                // Checked up front so no empty archive is created for a missing source.
                throw new System.IO.FileNotFoundException("指定要压缩的文件: " + fileToZip + " 不存在!");
            }

            // Three nested usings: the archive file, the zip stream over it, and the source; inner
            // streams are closed before outer ones.
            using (FileStream ZipFile = File.Create(zipedFile))
            {
                using (ZipOutputStream ZipStream = new ZipOutputStream(ZipFile))
                {
                    using (FileStream StreamToZip = new FileStream(fileToZip, FileMode.Open, FileAccess.Read))
                    {
                        // Takes the text after the last backslash as the entry name, e.g.
                        // "C:\in\a.log" gives "a.log"; a path with no backslash is used whole
                        // because LastIndexOf returns -1.
                        string fileName = fileToZip.Substring(fileToZip.LastIndexOf(@"\") + 1);
                        ZipEntry ZipEntry = new ZipEntry(fileName);
                        ZipStream.PutNextEntry(ZipEntry);
                        // compressionLevel is the 0 to 9 deflate level described in the parameter
                        // notes.
                        ZipStream.SetLevel(compressionLevel);
                        // blockSize only sets the copy chunk size; it does not change the archive
                        // format.
                        byte[] buffer = new byte[blockSize];
                        int sizeRead = 0;
                        try
                        {
                            do
                            {
                                sizeRead = StreamToZip.Read(buffer, 0, buffer.Length);
                                ZipStream.Write(buffer, 0, sizeRead);
                            } while (sizeRead > 0);
                        }
                        catch (System.Exception ex)
                        {
                            throw ex;
                        }
                        StreamToZip.Close();

                    }
                    // Finish writes the zip trailer before the underlying file is closed.
                    ZipStream.Finish();
                    ZipStream.Close();
                }
                ZipFile.Close();
            }
        }

        /// <summary>
        /// 压缩文件为Zip格式，可在.NET下直接打开
        /// </summary>
        /// <param name="fileToZip">待压缩的文件路径</param>
        /// <param name="zipedFile">压缩后生成的压缩文件路径</param>
        public static void ZipFile(string fileToZip, string zipedFile)
        {
            //如果文件没有找到，则报错
            if (!File.Exists(fileToZip))
            {
                // Checked up front so no empty archive is created for a missing source.
                throw new System.IO.FileNotFoundException("指定要压缩的文件: " + fileToZip + " 不存在!");
            }
            using (FileStream StreamToZip = File.OpenRead(fileToZip))
            {
                // The whole source is held in memory, sized from the file length, so very large
                // files cost that much memory.
                byte[] buffer = new byte[StreamToZip.Length];
                StreamToZip.Read(buffer, 0, buffer.Length);
                // The source is closed before the archive is created, so fileToZip and zipedFile
                // may name the same path.
                StreamToZip.Close();
                using (FileStream ZipFile = File.Create(zipedFile))
                {
                    using (ZipOutputStream ZipStream = new ZipOutputStream(ZipFile))
                    {
                        string fileName = fileToZip.Substring(fileToZip.LastIndexOf(@"\") + 1);
                        ZipEntry ZipEntry = new ZipEntry(fileName);
                        ZipStream.PutNextEntry(ZipEntry);
                        // Level 5 is fixed for this overload.
                        ZipStream.SetLevel(5);
                        ZipStream.Write(buffer, 0, buffer.Length);
                        ZipStream.Finish();
                        ZipStream.Close();
                    }
                }

            }

        }

        /// <summary>
        /// 压缩数据流
        /// </summary>
        /// <param name="inStream">要压缩的数据流</param>
        /// <param name="outStream">已压缩的数据流，该流内容可能大于要压缩的数据流</param>
        /// <param name="closeInStream">是否关闭要压缩的数据流,压缩完成后一定要关闭写入的数据流，否则会丢失一些数据</param>
        /// <param name="level">压缩比率0-9</param>
        public static void ZipStream(System.IO.Stream inStream, System.IO.Stream outStream, bool closeInStream, int level)
        {
            if (inStream == null || outStream == null)
            {
                // Either stream missing throws before anything is written to outStream.
                throw new Exception("传入的数据不完整");

            }
            try
            {
                using (ZipOutputStream s = new ZipOutputStream(outStream))
                {
                    // The archive always holds a single entry named "0", which UnZip(Stream,
                    // Stream) reads back as the first entry.
                    ZipEntry entry = new ZipEntry("0");
                    s.PutNextEntry(entry);
                    s.SetLevel(level);

                    // Passing true rewinds inStream to position 0, so its Position must be
                    // readable and settable.
                    ZipHelper.Copy(inStream, s, true);
                    s.Finish();
                    // IsStreamOwner is left at its default here, unlike the bzip2 Compress
                    // overloads, which set it to false.
                    s.Close();
                }
            }
            finally
            {
                // Runs even when compression fails, so the caller's choice to close inStream holds
                // on both paths.
                if (closeInStream) inStream.Close();
            }
        }

        /// <summary>
        /// 压缩文件或文件夹
        /// </summary>
        /// <param name="strDirectory">待压缩的文件夹路径</param>
        /// <param name="zipedFile">需要生成Zip包的路径</param>
        public static void ZipFileDirectory(string strDirectory, string zipedFile)
        {
            // There is no explicit Finish here; the archive is completed when the using block
            // disposes the zip stream.
            using (FileStream ZipFile = File.Create(zipedFile))
            {
                using (ZipOutputStream s = new ZipOutputStream(ZipFile))
                {
                    // An empty prefix makes top-level items appear at the archive root, without
                    // the folder's own name.
                    ZipSetp(strDirectory, s, "");
                }
            }
        }

        /// <summary>
        /// 压缩文件或文件夹
        /// </summary>
        /// <param name="path">待压缩的文件夹路径</param>
        /// <param name="zipStream">流对象</param>
        /// <param name="temppath">空</param>
        private static void ZipSetp(object path, ZipOutputStream zipStream, object temppath)
        {
            // A trailing separator is appended when missing, e.g. "C:\src" becomes "C:\src\",
            // before listing entries.
            if (path.ToString()[path.ToString().Length - 1] != Path.DirectorySeparatorChar)
            {
                path = path + Path.DirectorySeparatorChar.ToString();
            }
            // One Crc32 per call; it is reset before each file, so recursion into subfolders never
            // mixes checksums.
            Crc32 crc = new Crc32();
            string[] filenames = System.IO.Directory.GetFileSystemEntries(path.ToString());
            foreach (string file in filenames)
            {
                // Subfolders recurse with the prefix extended by the folder name and "/", e.g.
                // "C:\src\img" under prefix "" gives "img/"; a folder holding no files adds no
                // entry.
                if (Directory.Exists(file))
                {
                    string dirpath = temppath + file.Substring(file.LastIndexOf(@"\") + 1) + "/";
                    ZipSetp(file, zipStream, dirpath);
                }
                else
                {
                    using (System.IO.FileStream fileStream = System.IO.File.OpenRead(file))
                    {
                        // Each file is read whole into memory because the size and CRC must be set
                        // on the entry before its data is written.
                        byte[] buffer = new byte[fileStream.Length];

                        fileStream.Read(buffer, 0, buffer.Length);

                        // The entry name is the prefix plus the file name, e.g. "C:\src\img\a.png"
                        // gives "img/a.png".
                        ZipEntry entry = new ZipEntry(temppath + file.Substring(file.LastIndexOf(@"\") + 1));

                        // The entry time is the time of compression, not the file's own
                        // modification time.
                        entry.DateTime = System.DateTime.Now;
                        entry.Size = fileStream.Length;
                        fileStream.Close();

                        crc.Reset();
                        crc.Update(buffer);
                        // The CRC is computed over the full buffer and set on the entry before
                        // PutNextEntry, as the file's data was read fully above.
                        entry.Crc = crc.Value;

                        zipStream.PutNextEntry(entry);

                        zipStream.Write(buffer, 0, buffer.Length);
                    }
                }
            }
        }

        /// <summary>
        /// 功能:多个文件夹及子文件夹的解压缩
        /// </summary>
        /// <param name="zipedFile">待解压的zip文件(含文件路径)</param>
        /// <param name="strDirectory">解压文件路径(直接以zip去掉扩展名文件夹名解压)</param>
        /// <param name="password">zip压缩包的密码</param>
        /// <param name="overWrite">是否覆盖已存在的文件</param>
        public static void UnZip(string zipedFile, string strDirectory, string password, bool overWrite)
        {
            // An empty target means the process's current directory.
            if (strDirectory == "")
                strDirectory = Directory.GetCurrentDirectory();
            // A "/" is appended when missing, e.g. "C:\out" becomes "C:\out/"; later parts are
            // joined by plain string concatenation.
            if (!strDirectory.EndsWith("/"))
                strDirectory = strDirectory + "/";
            using (ZipInputStream zipfiles = new ZipInputStream(System.IO.File.OpenRead(zipedFile)))
            {
                // Set before the first GetNextEntry so encrypted entries can be read.
                zipfiles.Password = password;
                ZipEntry entry;
                while ((entry = zipfiles.GetNextEntry()) != null)
                {
                    string dirpath = "";
                    string filepath = "";
                    filepath = entry.Name;

                    // Entry "docs/a.txt" gives dirpath "docs/" and filename "a.txt"; a directory
                    // entry "docs/" gives an empty filename.
                    if (filepath != "") dirpath = Path.GetDirectoryName(filepath) + "/";

                    string filename = Path.GetFileName(filepath);
                    // Entries that resolve outside strDirectory are skipped before any folder or
                    // file is created for them.
                    if (!IsInsideDirectory(strDirectory, strDirectory + dirpath + filename))
                    {
                        continue;
                    }
                    // The folder is created for every accepted entry, which is all a directory
                    // entry does.
                    Directory.CreateDirectory(strDirectory + dirpath);
                    if (filename != "")
                    {
                        // Writes when the file is missing or when overWrite is true; otherwise the
                        // existing file is kept and this entry's data is left unread.
                        if (File.Exists(strDirectory + dirpath + filename) & overWrite || !File.Exists(strDirectory + dirpath + filename))
                        {
                            using (FileStream streamWriter = File.Create(strDirectory + dirpath + filename))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // Read stops at the end of the current entry, returning 0,
                                    // which ends the loop.
                                    size = zipfiles.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                streamWriter.Flush();
                                streamWriter.Close();
                            }
                        }
                    }
                }
                zipfiles.Close();
            }
        }

        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        /// <param name="baseDir">目录</param>
        /// <param name="path">待判断的路径</param>
        /// <returns></returns>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            // Both separator kinds are trimmed so paths built with "/" or "\" compare the same
            // way.
            char[] seps = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // A separator is appended after trimming so "C:\out" does not match a sibling like
            // "C:\out2\x"; root becomes "C:\out\" and the path "C:\out2\x\" fails the prefix test.
            string root = Path.GetFullPath(baseDir).TrimEnd(seps) + Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments, e.g. base "C:\out" and path "C:\out\..\x.txt"
            // give "C:\x.txt\", which does not start with "C:\out\" and returns false.
            string full = Path.GetFullPath(path).TrimEnd(seps) + Path.DirectorySeparatorChar;
            // Case is ignored, matching the case-insensitive file names of Windows paths; a path
            // equal to the base itself returns true.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 解压数据流
        /// </summary>
        /// <param name="inStream">要解压的数据流</param>
        /// <param name="outStream">已解压的数据流，该流内容可能大于要解压的数据流</param>
        public static void UnZip(System.IO.Stream inStream, System.IO.Stream outStream)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("传入的数据不完整");

            }
            try
            {
                using (ZipInputStream s = new ZipInputStream(inStream))
                {
                    // Only the first entry is extracted; an archive with no entries writes nothing
                    // to outStream.
                    if (s.GetNextEntry() != null)
                    {
                        // Ownership makes disposal of the zip stream close inStream too.
                        s.IsStreamOwner = true;
                        // false leaves the position alone, since the zip stream reads sequentially
                        // from the start of the entry.
                        ZipHelper.Copy(s, outStream, false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 采用bzip2压缩算法压缩字符数组.
        /// </summary>
        /// <param name="uncompressedByte"></param>
        /// <returns></returns>
        public static byte[] CompressBytes(byte[] uncompressedByte)
        {
            // The MemoryStream is never disposed explicitly; ToArray still works after the bzip2
            // stream closes it.
            System.IO.MemoryStream os = new System.IO.MemoryStream();
            byte[] bytResult;

            // Disposing the bzip2 stream flushes its final block and trailer, so ToArray must come
            // after the using block.
            using (System.IO.Stream strZip = new BZip2OutputStream(os))
            {
                strZip.Write(uncompressedByte, 0, uncompressedByte.Length);
            }
            bytResult = os.ToArray();
            return bytResult;
        }

        /// <summary>
        /// 数据拷贝
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        public static void Copy(Stream source, Stream destination, bool setPostion)
        {
            // 4096 bytes per read; each chunk is written as soon as it is read.
            byte[] buffer = new byte[4096];
            int numRead;

            if (source == null)
                throw new ArgumentNullException("source");

            if (destination == null)
                throw new ArgumentNullException("destination");

            // Rewinding is opt-in because decompression streams cannot seek; callers pass true
            // only for ordinary input streams.
            if (setPostion)
            {
                if (source.Position != 0)
                {
                    source.Position = 0;
                }
            }

            // Ends when Read returns 0, so an empty source writes nothing but still flushes.
            while ((numRead = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, numRead);
            }
            // The flush pushes buffered bytes through wrappers such as a bzip2 stream, though
            // their trailer is only written on dispose.
            destination.Flush();
        }


        /// <summary>
        /// 采用bzip2压缩算法解压inStream中的字节,并将解压后的字节写入outStream
        /// </summary>
        /// <param name="inStream">传入压缩流</param>
        /// <param name="outStream">传出解压流</param>
        /// <param name="closeInStream">是否关闭输入流</param>
        public static void Decompress(System.IO.Stream inStream, System.IO.Stream outStream, bool closeInStream)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("传入的数据不完整");

            }

            try
            {
                using (System.IO.Stream sSteram = new BZip2InputStream(inStream))
                {
                    ((ICSharpCode.SharpZipLib.BZip2.BZip2InputStream)sSteram).IsStreamOwner = closeInStream;
                    Copy(sSteram, outStream, false);
                }
            }
            finally
            { }

        }

        /// <summary>
        /// 采用bzip2压缩算法解压inStream中的字节,并将解压后的字节写入outStream
        /// </summary>
        /// <param name="inStream">传入压缩流</param>
        /// <param name="outStream">传出解压流</param>
        public static void Decompress(System.IO.Stream inStream, System.IO.Stream outStream)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("传入的数据不完整");

            }
            try
            {
                using (System.IO.Stream sSteram = new BZip2InputStream(inStream))
                {
                    ((ICSharpCode.SharpZipLib.BZip2.BZip2InputStream)sSteram).IsStreamOwner = true;
                    Copy(sSteram, outStream, false);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 从压缩文件中读取并解压文件流
        /// </summary>
        /// <param name="inFile">压缩的文件路径名</param>
        /// <param name="outStream">文件流</param>
        public static void Decompress(string inFile, System.IO.Stream outStream)
        {
            if (!File.Exists(inFile))
            {
                // A missing file throws before any stream is opened.
                throw new System.Exception("传入的数据不完整");
            }

            System.IO.FileStream inStream = null;

            try
            {
                inStream = new System.IO.FileStream(inFile,
                             System.IO.FileMode.Open,
                             System.IO.FileAccess.Read);
                using (System.IO.Stream sSteram = new BZip2InputStream(inStream))
                {
                    ((ICSharpCode.SharpZipLib.BZip2.BZip2InputStream)sSteram).IsStreamOwner = true;
                    Copy(sSteram, outStream, false);
                }
            }
            finally
            { }
        }


        /// <summary>
        /// 采用bzip2压缩算法解压buffer中的字节,并将解压后的字节写入outStream
        /// </summary>
        /// <param name="buffer">传入buffer</param>
        /// <param name="outStream">传出解压流</param>
        public static void DecompressBytes(byte[] buffer, System.IO.Stream outStream)
        {
            if (buffer == null || outStream == null)
            {
                throw new Exception("传入的数据不完整");

            }
            try
            {
                System.IO.MemoryStream inStream = null;
                // The input buffer is wrapped, not copied, and is closed through the bzip2
                // stream's ownership.
                inStream = new System.IO.MemoryStream(buffer);
                using (System.IO.Stream sSteram = new BZip2InputStream(inStream))
                {
                    ((ICSharpCode.SharpZipLib.BZip2.BZip2InputStream)sSteram).IsStreamOwner = true;
                    Copy(sSteram, outStream, false);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 采用bzip2压缩算法压缩inStream中的字节,并将压缩后的字节写入outStream
        /// </summary>
        /// <param name="inStream">传入要压缩的流</param>
        /// <param name="outStream">传出压缩后的流</param>
        /// <param name="closeInStream">是否关闭输入流</param>
        /// <param name="level">压缩比率0-9</param>
        public static void Compress(System.IO.Stream inStream, System.IO.Stream outStream, bool closeInStream, int level)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("传入的数据不完整");

            }
            try
            {
                using (BZip2OutputStream s = new BZip2OutputStream(outStream, level))
                {
                    // Not owning outStream keeps it open after disposal writes the bzip2 trailer,
                    // so the caller can still read or rewind it.
                    s.IsStreamOwner = false;
                    // Compression starts from position 0 of inStream regardless of where the
                    // caller left it.
                    Copy(inStream, s, true);
                }
            }
            finally
            {
                if (closeInStream) inStream.Close();
            }
        }

        /// <summary>
        /// 采用bzip2压缩算法压缩inStream中的字节,并将压缩后的字节写入outStream
        /// </summary>
        /// <param name="inStream">传入要压缩的流</param>
        /// <param name="outStream">传出压缩后的流</param>
        /// <param name="level">压缩比率0-9</param>
        public static void Compress(System.IO.Stream inStream, System.IO.Stream outStream, int level)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("传入的数据不完整");

            }
            try
            {
                using (BZip2OutputStream s = new BZip2OutputStream(outStream, level))
                {
                    s.IsStreamOwner = false;
                    Copy(inStream, s, true);
                }
            }
            finally
            {
                // This overload always closes inStream, on success and on failure.
                inStream.Close();
            }
        }

        /// <summary>
        /// 读取inStream中的字节流，采用bzip2压缩算法将压缩文件写入outFile
        /// </summary>
        /// <param name="inStream">要压缩的流</param>
        /// <param name="outFile">输出路径</param>
        /// <param name="level">压缩比率</param>
        public static void Compress(System.IO.Stream inStream, string outFile, int level)
        {
            if (inStream == null)
            {
                throw new Exception("传入的数据不完整");

            }
            System.IO.FileStream outStream = null;
            try
            {
                outStream = new System.IO.FileStream(outFile, System.IO.FileMode.Create,
                               System.IO.FileAccess.Write);
                using (BZip2OutputStream s = new BZip2OutputStream(outStream, level))
                {
                    // The bzip2 stream does not own the file, so the finally block closes it after
                    // the trailer is written.
                    s.IsStreamOwner = false;
                    Copy(inStream, s, true);
                }
            }
            finally
            {
                // Both streams are closed here whether or not compression succeeded; outStream is
                // null if the file could not be opened.
                if (inStream != null)  inStream.Close();
                if (outStream != null)  outStream.Close();
            }
        }

        /// <summary>
        /// 精确压缩指定文件到指定输出流
        /// </summary>
        /// <param name="srcFile">传入要压缩文件</param>
        /// <param name="outStream">目标文件流</param>
        /// <param name="level">压缩比率0-9</param>
        public static void Compress(string srcFile, System.IO.Stream outStream, int level)
        {
            if (string.IsNullOrEmpty(srcFile) || (!File.Exists(srcFile)) || outStream == null)
            {
                throw new Exception("传入的数据不完整");
            }
            System.IO.FileStream inStream = null;
            try
            {
                // FileShare.ReadWrite allows reading a file that another handle still has open for
                // writing.
                inStream = new System.IO.FileStream(srcFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                using (BZip2OutputStream s = new BZip2OutputStream(outStream, level))
                {
                    // outStream stays open for the caller; only the source file is closed in the
                    // finally block.
                    s.IsStreamOwner = false;
                    Copy(inStream, s, true);
                }
            }
            finally
            {
                if (inStream != null)
                {
                    inStream.Close();
                }
            }
        }


        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="srcFile">源文件路径</param>
        /// <param name="outFile">目标文件路径</param>
        public static void CompressFile(string srcFile, string outFile)
        {
            try
            {
                // A missing source returns silently without touching outFile.
                if (!File.Exists(srcFile)) return;
                if (File.Exists(outFile))
                {
                    // Any existing target is removed first, then recreated by File.Create.
                    File.Delete(outFile);
                }
                //创建文件信息
                FileInfo fi = new FileInfo(srcFile);
                //创建写入流
                using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(outFile)))
                {
                    zipStream.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    // Only the file name is stored, so folder structure is not kept.
                    ZipEntry entry = new ZipEntry(fi.Name);
                    // The entry time is the compression time, not the source file's modification
                    // time.
                    entry.DateTime = DateTime.Now;
                    zipStream.PutNextEntry(entry);

                    bool readMore = false;
                    using (FileStream streamReader = File.OpenRead(srcFile))
                    {
                        do
                        {
                            int sourceBytes = streamReader.Read(buffer, 0, buffer.Length);
                            zipStream.Write(buffer, 0, sourceBytes);
                            // The loop writes the final zero-length read and then stops.
                            readMore = sourceBytes > 0;
                        } while (readMore);
                    }
                    zipStream.Finish();
                    zipStream.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 压缩字符串
        /// </summary>
        /// <param name="stringToCompress"></param>
        /// <returns></returns>
        public static string Compress(string stringToCompress)
        {
            byte[] compressedByte = CompressToBytes(stringToCompress);
            // Base64 makes the bzip2 bytes safe to carry as text; DeCompress(string) reverses
            // this.
            return Convert.ToBase64String(compressedByte);
        }

        /// <summary>
        /// 压缩字符串，返回压缩后的数组
        /// </summary>
        /// <param name="stringToCompress"></param>
        /// <returns></returns>
        public static byte[] CompressToBytes(string stringToCompress)
        {
            // Encoding.Unicode is UTF-16LE, so each character costs two bytes before compression;
            // the decoder must use the same encoding.
            byte[] bytStr = Encoding.Unicode.GetBytes(stringToCompress);
            return CompressBytes(bytStr);
        }

        /// <summary>
        /// 采用bzip2 解压缩字符串.
        /// </summary>
        /// <param name="stringToDecompress"></param>
        /// <returns></returns>
        public static string DeCompress(string stringToDecompress)
        {
            string resultStr;
            if (stringToDecompress == null)
            {
                // Null is rejected with ArgumentNullException before any decoding happens.
                throw new ArgumentNullException("stringToDecompress", "不能传入空的字符串");
            }

            resultStr = string.Empty;
            try
            {
                // Surrounding whitespace is trimmed before Base64 decoding; any other invalid
                // Base64 text raises FormatException, which is rethrown.
                byte[] bytStr = Convert.FromBase64String(stringToDecompress.Trim());
                resultStr = Encoding.Unicode.GetString(DeCompressBytes(bytStr));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return resultStr;
        }

        /// <summary>
        /// 采用bzip2 解压缩字符数组.
        /// </summary>
        /// <param name="compressedByte"></param>
        /// <returns></returns>
        public static byte[] DeCompressBytes(byte[] compressedByte, int bufferLength)
        {
            byte[] bytData;
            int offset = 0;
            byte[] buffer = new byte[4096];
            System.IO.Stream strZip = new BZip2InputStream(new System.IO.MemoryStream(compressedByte));
            {
                // The result always has exactly bufferLength bytes, e.g. 10000 decompressed bytes
                // with bufferLength 12000 leave the last 2000 bytes zero; the caller must pass at
                // least the decompressed length, or BlockCopy throws once offset plus size exceeds
                // it.
                bytData = new byte[bufferLength];
                while (true)
                {
                    int size = strZip.Read(buffer, 0, buffer.Length);
                    if (size > 0)
                    {
                        Buffer.BlockCopy(buffer, 0, bytData, offset, size);
                        // offset tracks how many bytes have been filled so each chunk lands after
                        // the previous one.
                        offset += size;
                    }
                    else
                    {
                        break;
                    }
                }
                strZip.Close();
            }
            return bytData;
        }


        /// <summary>
        /// 采用bzip2 解压缩字符数组.
        /// </summary>
        /// <param name="compressedByte"></param>
        /// <returns></returns>
        public static byte[] DeCompressBytes(byte[] compressedByte)
        {
            System.IO.MemoryStream tempStream;
            byte[] buffer;
            System.IO.Stream strZip;

            byte[] bytData;

            buffer = new byte[4096];
            strZip = new BZip2InputStream(new System.IO.MemoryStream(compressedByte));
            // A growing MemoryStream collects the output, so no size needs to be known in advance.
            tempStream = new System.IO.MemoryStream();

            while (true)
            {
                int size = strZip.Read(buffer, 0, buffer.Length);
                if (size > 0)
                {
                    tempStream.Write(buffer, 0, size);
                }
                else
                {
                    break;
                }
            }
            strZip.Close();
            // ToArray returns exactly the decompressed length, unlike the fixed-size overload
            // above.
            bytData = tempStream.ToArray();
            return bytData;
        }
    }
}

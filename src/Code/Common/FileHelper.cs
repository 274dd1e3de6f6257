/*
 * Static helpers for local files: sorting FileInfo and DirectoryInfo arrays in place by name,
 * creation time or last write time, plus renaming, MD5 and MIME lookup, size formatting, and
 * reading or writing a file in fixed-size blocks. The block methods share one offset rule: block
 * index times block size, counted from the start of the file. A reader gets the block count from
 * GetChunkCount or GetBlockCount, then reads each index with ReadChunk or ReadBlock. A writer can
 * preallocate the target with CreateFixedSizeFile and fill it with WriteBlockToFile. No state is
 * kept between calls, and several methods turn failures into false, zero, null or an empty string
 * instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace WCClient.Code.Common
{
    public class FileHelper
    {
        /// <summary>
        /// 对文件按文件名进行排序
        /// </summary>
        /// <param name="arrFi">文件列表</param>
        /// <param name="reverse">是否反转，False 为顺序 True 为倒序</param>
        public static void SortAsFileName(ref FileInfo[] arrFi, bool reverse = false)
        {
            // Descending order comes from swapping the comparison's arguments rather than
            // reversing afterwards; string.CompareTo is culture-sensitive, and Array.Sort is
            // unstable, so files with equal keys may come out in any order.
            if (reverse)
            {
                Array.Sort(arrFi, (x, y) => y.Name.CompareTo(x.Name));
            }
            else
            {
                Array.Sort(arrFi, (x, y) => x.Name.CompareTo(y.Name));
            }
        }

        /// <summary>
        /// NoInlining keeps this method from being inlined by the JIT, so it stays a separate frame
        /// in stack traces.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// 以文件创建日期进行排序
        /// </summary>
        /// <param name="arrFi">文件信息列表</param>
        /// <param name="reverse">是否反转</param>
        public static void SortAsFileCreationTime(ref FileInfo[] arrFi, bool reverse = false)
        {
            // Same swap trick as the name sort, applied to local CreationTime values.
            if (reverse)
            {
                Array.Sort(arrFi, (x, y) => y.CreationTime.CompareTo(x.CreationTime));
            }
            else
            {
                Array.Sort(arrFi, (x, y) => x.CreationTime.CompareTo(y.CreationTime));
            }
        }


        /// <summary>
        /// 以文件修改日期进行排序
        /// </summary>
        /// <param name="arrFi">文件信息列表</param>
        /// <param name="reverse">是否反转</param>
        public static void SortAsFileLastWriteTime(ref FileInfo[] arrFi, bool reverse = false)
        {
            if (reverse)
            {
                Array.Sort(arrFi, (x, y) => y.LastWriteTime.CompareTo(x.LastWriteTime));
            }
            else
            {
                Array.Sort(arrFi, (x, y) => x.LastWriteTime.CompareTo(y.LastWriteTime));
            }
        }


        /// <summary>
        /// 对目录按文件名进行排序
        /// </summary>
        /// <param name="dirs">文件夹信息列表</param>
        /// <param name="reverse">是否反转</param>
        public static void SortAsFolderName(ref DirectoryInfo[] dirs, bool reverse = false)
        {
            if (reverse)
            {
                Array.Sort(dirs, (x, y) => y.Name.CompareTo(x.Name));
            }
            else
            {
                Array.Sort(dirs, (x, y) => x.Name.CompareTo(y.Name));
            }
        }

        /// <summary>
        /// 以文件夹创建日期进行排序
        /// </summary>
        /// <param name="dirs">文件夹信息列表</param>
        /// <param name="reverse">是否反转</param>
        public static void SortAsFolderCreationTime(ref DirectoryInfo[] dirs, bool reverse = false)
        {
            if (reverse)
            {
                Array.Sort(dirs, (x, y) => y.CreationTime.CompareTo(x.CreationTime));
            }
            else
            {
                Array.Sort(dirs, (x, y) => x.CreationTime.CompareTo(y.CreationTime));
            }
        }

        /// <summary>
        /// 以文件夹修改日期进行排序
        /// </summary>
        /// <param name="dirs">文件夹信息列表</param>
        /// <param name="reverse">是否反转</param>
        public static void SortAsFolderLastWriteTime(ref DirectoryInfo[] dirs, bool reverse = false)
        {
            // Every folder sort mirrors its file counterpart, so a change to one ordering rule
            // should be made in both.
            if (reverse)
            {
                Array.Sort(dirs, (x, y) => y.LastWriteTime.CompareTo(x.LastWriteTime));
            }
            else
            {
                Array.Sort(dirs, (x, y) => x.LastWriteTime.CompareTo(y.LastWriteTime));
            }

        }

        /// <summary>
        /// 文件重命名
        /// </summary>
        /// <param name="oldName">原文件名</param>
        /// <param name="newName">新文件名</param>
        public static bool FileRename(string oldName, string newName)
        {
            bool result = false;
            try
            {
                // A missing source returns false without throwing; a failed move, such as an
                // existing target, is also swallowed into false.
                if (System.IO.File.Exists(oldName))
                {
                    FileInfo fi = new FileInfo(oldName);
                    fi.MoveTo(newName);
                    result = true;
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// 创建初始化大小文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="fileSize">大小</param>
        /// <returns></returns>
        public static bool CreateFixedSizeFile(string fileName, long fileSize)
        {
            bool result = false;
            FileStream stream = null;
            // A zero size returns false before any file is touched, so callers cannot use this to
            // create empty files.
            if (fileSize == 0)
                return result;
            try
            {

                // FileMode.Create truncates an existing file, and SetLength then extends it to the
                // full size, ready for blocks to be written at any index.
                stream = new FileStream(fileName, FileMode.Create);
                stream.SetLength(fileSize);
                result = true;
            }
            catch { }
            finally
            {
                if (stream != null) stream.Close();
            }
            return result;
        }

        /// <summary>
        /// 数据的MD5(小写十六进制)
        /// </summary>
        public static string GetMd5(byte[] data)
        {
            // Each hash byte becomes two lowercase hex digits, so an MD5 always gives a
            // 32-character string.
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(data);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 文件的MIME类型
        /// </summary>
        public static string GetMimeType(string fileName)
        {
            // MimeMapping looks only at the extension; unknown extensions map to
            // application/octet-stream.
            return System.Web.MimeMapping.GetMimeMapping(fileName);
        }

        /// <summary>
        /// 按 chunkSize 分块时文件的块数
        /// </summary>
        public static int GetChunkCount(string fileName, int chunkSize)
        {
            // Rounds up with integer arithmetic, e.g. length 10 and chunkSize 4 give (10 + 3) / 4
            // = 3; an empty file gives 0, and a missing file throws from FileInfo.Length.
            long length = new FileInfo(fileName).Length;
            return (int)((length + chunkSize - 1) / chunkSize);
        }

        /// <summary>
        /// 读取文件的第 index 块(从0起)
        /// </summary>
        public static byte[] ReadChunk(string fileName, int chunkSize, int index)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The offset is widened to long before multiplying so large files do not overflow
                // int.
                fs.Seek((long)chunkSize * index, SeekOrigin.Begin);
                // The last chunk is shorter, e.g. a 10-byte file with chunkSize 4 and index 2
                // seeks to 8 and allocates min(4, 2) = 2 bytes.
                byte[] buffer = new byte[Math.Min(chunkSize, fs.Length - fs.Position)];
                int read = 0;
                // A single Read may return fewer bytes than asked, so this loops until the buffer
                // is full or Read reports end of stream.
                while (read < buffer.Length)
                {
                    int n = fs.Read(buffer, read, buffer.Length - read);
                    if (n <= 0)
                    {
                        break;
                    }
                    read += n;
                }
                return buffer;
            }
        }

        /// <summary>
        /// 获取文件MD5
        /// </summary>
        /// <param name="pathName">文件路径名</param>
        /// <returns>文件md5</returns>
        public static string GetMD5Hash(string pathName)
        {
            string result = "";
            MD5CryptoServiceProvider MD5;
            // FileShare.ReadWrite lets the hash be taken while another process still has the file
            // open for writing.
            using (FileStream file = new FileStream(pathName, System.IO.FileMode.Open,FileAccess.Read,FileShare.ReadWrite))
            {
                
                MD5 = new MD5CryptoServiceProvider();

                var retVal = MD5.ComputeHash(file);
                // BitConverter yields uppercase pairs joined by dashes; removing the dashes gives
                // 32 uppercase hex digits, unlike the lowercase output of GetMd5 and
                // GetMD5HashFromFile, so compare such hashes without regard to case.
                result = BitConverter.ToString(retVal).Replace("-", "");
            }
            return result;
        }



        /// <summary>
        /// 获取文件大小, 此方法可能需要较长检索时间, 尤其是远程文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static long GetFileSize(string file)
        {
            long t = 0;
            // A missing file returns 0, the same as an empty file.
            if (File.Exists(file))
                t = new FileInfo(file).Length;
            return t;
        }

        /// <summary>
        /// 根据块大小获取分块数
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static int GetBlockCount(string file, int bufferSize)
        {
            int t = 0;
            // Same result as GetChunkCount but via floating-point ceiling, e.g. 10 / 4.0 = 2.5
            // rounds to 3; a missing file returns 0 instead of throwing.
            if (File.Exists(file))
                t = (int)Math.Ceiling(((double)new FileInfo(file).Length) / bufferSize);
            return t;
        }

        /// <summary>
        /// 读取某块数据
        /// </summary>
        /// <param name="file"></param>
        /// <param name="bufferSize"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte[] ReadBlock(string file, int bufferSize, int index)
        {
            byte[] buf = null;
            FileStream fs = null;
            try
            {
                buf = new byte[bufferSize];
                fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // SeekOrigin.Current on a freshly opened stream starts at position 0, so this is
                // an absolute offset of bufferSize * index.
                fs.Seek((long)bufferSize * index, SeekOrigin.Current);
                int len = fs.Read(buf, 0, bufferSize);
                // Trimming to the bytes read makes the final block shorter and a block past the
                // end an empty array; any exception yields null instead.
                Array.Resize<byte>(ref buf, len);
            }
            catch { buf = null; }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return buf;
        }
        public static byte[] ReadBlock(string file, long fileSize, int bufferSize, int totalBuffer, int index)
        {
            byte[] buf = null;
            FileStream fs = null;
            try
            {
                // The offset is computed before bufferSize is changed below, so it still uses the
                // full block size even when reading a shorter last block.
                long seek = (long)bufferSize * index;
                if (fileSize <= bufferSize)
                    bufferSize = (int)fileSize;
                else
                {
                    // For the last block the size is what remains, e.g. fileSize 10, bufferSize 4,
                    // totalBuffer 3, index 2 reads 10 - 8 = 2 bytes from offset 8.
                    if (totalBuffer - 1 == index) //最后一个循环了
                        bufferSize = (int)(fileSize - (long)bufferSize * index);
                }

                buf = new byte[bufferSize];
                fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                fs.Seek(seek, SeekOrigin.Current);
                int len = fs.Read(buf, 0, bufferSize);
            }
            catch { buf = null; }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return buf;
        }
        /// <summary>
        /// 写某块数据到文件中
        /// </summary>
        /// <param name="file"></param>
        /// <param name="index"></param>
        /// <param name="buffer"></param>
        public static bool WriteBlockToFile(string file, int bufferSize, int index, byte[] buffer)
        {
            bool b = false;
            FileStream fs = null;
            try
            {
                // Returns false without creating anything when the file is missing; the file must
                // already exist, e.g. from CreateFixedSizeFile.
                if (File.Exists(file))
                {
                    fs = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                    // The block is placed at bufferSize * index while its own length may be
                    // shorter, which fits a final partial block.
                    fs.Seek((long)bufferSize * index, SeekOrigin.Current);
                    fs.Write(buffer, 0, buffer.Length);
                    b = true;
                }
            }
            catch { }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return b;
        }

        /// <summary>
        /// 计算文件大小函数
        /// </summary>
        /// <param name="Size">初始文件大小</param>
        /// <returns></returns>
        public static string CountSize(long Size)
        {
            string m_strSize = "";
            long FactSize = 0;
            FactSize = Size;
            // Units step by powers of 1024 and are shown with up to two decimals, e.g. 1536
            // becomes 1.5 K and 1048576 becomes 1 M.
            if (FactSize < 1024.00)
                m_strSize = FactSize.ToString("##,#.##") + " B";
            else if (FactSize >= 1024.00 && FactSize < 1048576)
                m_strSize = (FactSize / 1024.00).ToString("##,#.##") + " K";
            else if (FactSize >= 1048576 && FactSize < 1073741824)
                m_strSize = (FactSize / 1024.00 / 1024.00).ToString("##,#.##") + " M";
            else if (FactSize >= 1073741824)
                m_strSize = (FactSize / 1024.00 / 1024.00 / 1024.00).ToString("##,#.##") + " G";
            return m_strSize;
        }

        /// <summary>
        /// 读取文件全部内容
        /// </summary>
        /// <param name="FileFullPath">文件绝对路径如：“e:/cs/visit.txt”</param>
        /// <returns>文件内容</returns>
        public static string FileToString(string FileFullPath)
        {
            string tempStr;
            // A missing file gives an empty string, the same as an existing empty file.
            if (!File.Exists(FileFullPath))
            {
                return string.Empty;
            }
            // StreamReader reads as UTF-8 unless a byte order mark names another encoding.
            using (StreamReader StrRead = new StreamReader(FileFullPath))
            {
                tempStr = StrRead.ReadToEnd();
                StrRead.Close();
            }
            return tempStr;
        }

        /// <summary>
        /// 获取指定文件的MD5
        /// </summary>
        /// <param name="fileName"></param>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // Opened with default sharing, which fails while another process is writing the
                // file.
                FileStream file = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read);
                // Unlike GetMD5Hash, the result here is 32 lowercase hex digits, matching GetMd5.
                MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}

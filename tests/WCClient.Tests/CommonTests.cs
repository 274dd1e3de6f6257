using System;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using Xunit;

namespace WCClient.Tests
{
    public class CommonTests
    {
        [Fact]
        public void EncryptionRoundTrip()
        {
            string s = Encryption.Encrypt("abc123", "12345678");
            Assert.Equal("abc123", Encryption.Decrypt(s, "12345678"));
        }

        // Check_* 转换：null、空文本、坏文本、DBNull 都落到默认值
        public static TheoryData<object, int> IntCases => new TheoryData<object, int>
        {
            { null, 0 }, { "", 0 }, { "12", 12 }, { "abc", 0 }, { "1.5", 0 }, { DBNull.Value, 0 }, { 7, 7 }, { 9L, 9 }
        };

        [Theory]
        [MemberData(nameof(IntCases))]
        public void CheckIntConversions(object value, int expected)
        {
            Assert.Equal(expected, CheckData.Check_Int(value));
        }

        [Theory]
        [InlineData(null, 0L)]
        [InlineData("", 0L)]
        [InlineData("123456789012", 123456789012L)]
        [InlineData("bad", 0L)]
        [InlineData("1.5", 0L)]
        public void CheckLongConversions(object value, long expected)
        {
            Assert.Equal(expected, CheckData.Check_Long(value));
            Assert.Equal(0L, CheckData.Check_Long(DBNull.Value));
        }

        [Fact]
        public void CheckStringAndBoolConversions()
        {
            Assert.Equal("", CheckData.Check_String(null));
            Assert.Equal("", CheckData.Check_String(DBNull.Value));
            Assert.Equal("12", CheckData.Check_String(12));
            Assert.True(CheckData.Check_Bool("ON"));
            Assert.True(CheckData.Check_Bool("true"));
            Assert.False(CheckData.Check_Bool("FALSE"));
            Assert.False(CheckData.Check_Bool("1"));
            Assert.False(CheckData.Check_Bool(DBNull.Value));
            Assert.False(CheckData.Check_Bool(null));
        }

        [Fact]
        public void PasswordNeedsLettersAndDigits()
        {
            Assert.True(CheckData.VerifyPassword("abc123"));
            Assert.False(CheckData.VerifyPassword("abcdef"));
            Assert.False(CheckData.VerifyPassword("123456"));
        }

        [Fact]
        public void CheckDateTimeAndTicks()
        {
            DateTime d = new DateTime(2024, 5, 6, 7, 8, 9);
            Assert.Equal(DateTime.MinValue, CheckData.Check_DateTime(null));
            Assert.Equal(DateTime.MinValue, CheckData.Check_DateTime("not a date"));
            Assert.Equal(d, CheckData.Check_DateTime(d));
            Assert.Equal(d, CheckData.TicksToDateTime(d.Ticks.ToString()));
            Assert.Equal(DateTime.MinValue, CheckData.TicksToDateTime("abc"));
            Assert.Equal(DateTime.MinValue, CheckData.TicksToDateTime(""));
        }

        // 调用方按扩展方法形式读取 JSON 字段（jobj["x"].Check_Int()）
        [Fact]
        public void ChecksWorkAsExtensionsOnJson()
        {
            JObject o = JObject.Parse("{\"n\":\"42\",\"s\":\"abc\",\"b\":true,\"l\":\"x\"}");
            Assert.Equal(42, o["n"].Check_Int());
            Assert.Equal("abc", o["s"].Check_String());
            Assert.True(o["b"].Check_Bool());
            Assert.Equal(0L, o["l"].Check_Long());
            Assert.Equal("", o["missing"].Check_String());
        }

        // 历史导入：来源地址 -> 域名 -> 搜索引擎 -> 关键词
        [Fact]
        public void ReferrerGivesDomainEngineAndKey()
        {
            string refer = "https://www.baidu.com/s?ie=utf-8&wd=%E5%AE%A2%E6%9C%8D";
            string domain = CheckData.GetUrlDomain(refer);
            Assert.Equal("www.baidu.com", domain);
            Assert.Equal("baidu.com", CheckData.GetSearchEngine(domain));
            Assert.Equal("客服", CheckData.GetSearchKey(refer));
            Assert.Equal("", CheckData.GetSearchEngine("www.example.com"));
            Assert.Equal("", CheckData.GetSearchKey("https://www.example.com/page"));
            Assert.Equal("cn.bing.com", CheckData.GetSearchEngine("CN.BING.COM"));
            Assert.Equal("sogou.com", CheckData.GetSearchEngineDomain(SearchEngine.sogou));
            Assert.Equal("", SearchEngine.none.GetSearchEngineDomain());
        }

        [Theory]
        [InlineData(".png", true)]
        [InlineData(".jpeg", true)]
        [InlineData(".txt", false)]
        [InlineData("http://host/a.png", false)]
        public void IsImageTakesExtensionsNotNetUrls(string ext, bool expected)
        {
            Assert.Equal(expected, CheckData.IsImage(ext));
        }

        // 个人设置：快捷键文本与修饰键/键值的互转
        [Fact]
        public void ShortcutParsesAndFormats()
        {
            int modifiers = 0, key = 0;
            Assert.True(CheckData.Check_ShortCut("Control+Shift+A", ref modifiers, ref key));
            Assert.Equal(6, modifiers);
            Assert.Equal((int)System.Windows.Forms.Keys.A, key);
            Assert.Equal("Control + Shift + A", CheckData.HotKeyString(modifiers + "|" + key));
            Assert.False(CheckData.Check_ShortCut("A", ref modifiers, ref key));
            Assert.Equal("", CheckData.HotKeyString("0|65"));
        }

        // 个人设置：带 Alt 的快捷键保留 Alt 修饰键
        [Fact]
        public void ShortcutKeepsAlt()
        {
            int modifiers = 0, key = 0;
            Assert.True(CheckData.Check_ShortCut("Control+Alt+A", ref modifiers, ref key));
            Assert.Equal(3, modifiers);
            Assert.Equal("Control + Alt + A", CheckData.HotKeyString(modifiers + "|" + key));
        }

        [Fact]
        public void HeadImgUrlSeqReadsEncodedQuery()
        {
            Assert.Equal(123L, CheckData.GetHeadImgUrlSeq("/cgi-bin/mmwebwx-bin/webwxgeticon?seq=123&amp;username=@abc"));
            Assert.Equal(0L, CheckData.GetHeadImgUrlSeq(""));
        }

        // 历史同步：zip 流解出第一项；bzip2 压缩后解压还原
        [Fact]
        public void ZipStreamAndUnZipRoundTrip()
        {
            byte[] data = Encoding.UTF8.GetBytes("hsession|1|abc\nmessage|2|def");
            MemoryStream zipped = new MemoryStream();
            ZipHelper.ZipStream(new MemoryStream(data), zipped, true, 6);
            MemoryStream input = new MemoryStream(zipped.ToArray());
            MemoryStream output = new MemoryStream();
            ZipHelper.UnZip(input, output);
            Assert.Equal(data, output.ToArray());
        }

        [Fact]
        public void BZip2CompressAndDecompressRoundTrip()
        {
            byte[] data = Encoding.UTF8.GetBytes(new string('x', 5000) + "end");
            byte[] packed = ZipHelper.CompressBytes(data);
            Assert.True(packed.Length < data.Length);
            MemoryStream output = new MemoryStream();
            ZipHelper.Decompress(new MemoryStream(packed), output);
            Assert.Equal(data, output.ToArray());
        }

        [Fact]
        public void UnZipOfEmptyArchiveWritesNothing()
        {
            MemoryStream zipped = new MemoryStream();
            using (ZipOutputStream s = new ZipOutputStream(zipped))
            {
                s.Finish();
            }
            MemoryStream output = new MemoryStream();
            ZipHelper.UnZip(new MemoryStream(zipped.ToArray()), output);
            Assert.Equal(0, output.Length);
        }

        // 导入表中间有一整行空行：其后的行照样读出
        [Fact]
        public void SheetReadKeepsRowsAfterAnEmptyRow()
        {
            string file = Path.Combine(Path.GetTempPath(), "wcc-npoi-" + Guid.NewGuid().ToString("N") + ".xlsx");
            NPOI.SS.UserModel.IWorkbook book = new NPOI.XSSF.UserModel.XSSFWorkbook();
            NPOI.SS.UserModel.ISheet sheet = book.CreateSheet("Sheet1");
            string[][] rows = { new[] { "name", "answer" }, new[] { "shipping", "3 days" }, null, new[] { "refund", "7 days" } };
            for (int r = 0; r < rows.Length; r++)
            {
                if (rows[r] == null)
                {
                    continue;
                }
                NPOI.SS.UserModel.IRow line = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    line.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
            using (FileStream fs = File.Create(file))
            {
                book.Write(fs);
            }
            try
            {
                System.Data.DataTable dt = NPOIHelper.ReadToDataTable(file, "Sheet1");
                Assert.Equal(new[] { "shipping", "refund" }, dt.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["name"]).ToArray());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

// Stand-in for the sign-in side of the web server WCClient talks to: the operators it accepts, read from a small
// accounts file (stubs/Server/accounts.txt). Any other account, operator or password is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ServerStandIn
{
    /// <summary>The accounts file: one operator a line, "accountid operatorname password operatorid [code] [wxbound]".</summary>
    public class AccountBook
    {
        public class Entry
        {
            public long AccountId;
            public string Name;
            public string Password;
            public long OperatorId;
            /// <summary>Login error answered for this operator once the password is right (expired, version-expired, ...).</summary>
            public string Code;
            /// <summary>Bound to personal WeChat (the word "wxbound" after the operator id): login answers miyunbind 1.</summary>
            public bool WeiXinBound;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private readonly Dictionary<string, int> failures = new Dictionary<string, int>();

        public string File { get; private set; }

        public IList<Entry> Entries => entries;

        public static AccountBook Load(string file)
        {
            var book = new AccountBook { File = file };
            foreach (var raw in System.IO.File.ReadAllLines(file))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                var f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 4)
                    throw new InvalidDataException(file + ": needs accountid operatorname password operatorid: " + line);
                book.entries.Add(new Entry
                {
                    AccountId = long.Parse(f[0]),
                    Name = f[1],
                    Password = f[2],
                    OperatorId = long.Parse(f[3]),
                    Code = f.Skip(4).FirstOrDefault(w => w != "wxbound"),
                    WeiXinBound = f.Skip(4).Contains("wxbound")
                });
            }
            return book;
        }

        public bool HasAccount(long accountId) => entries.Any(e => e.AccountId == accountId);

        public IEnumerable<Entry> Operators(long accountId) => entries.Where(e => e.AccountId == accountId);

        /// <summary>
        /// Checks a sign-in. Returns the entry, or null with the client's error code (account-not-exist,
        /// operator-not-exist, password-error with the count of failures so far, or the code the file marks).
        /// </summary>
        public Entry Check(long accountId, string name, string loginPwd, out string code, out int failureCount)
        {
            code = null;
            failureCount = 0;
            if (!HasAccount(accountId))
            {
                code = "account-not-exist";
                return null;
            }
            var entry = entries.FirstOrDefault(e => e.AccountId == accountId && string.Equals(e.Name, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                code = "operator-not-exist";
                return null;
            }
            string key = accountId + "/" + entry.Name;
            lock (failures)
            {
                // The client sends the MD5 of what was typed, or the clientpwd this server gave back at the last
                // sign-in (the same MD5), so one comparison covers both.
                if (!string.Equals(Hash(entry.Password), loginPwd, StringComparison.Ordinal))
                {
                    failures.TryGetValue(key, out failureCount);
                    failures[key] = ++failureCount;
                    code = "password-error";
                    return null;
                }
                failures.Remove(key);
            }
            if (!string.IsNullOrEmpty(entry.Code))
            {
                code = entry.Code;
                return null;
            }
            return entry;
        }

        /// <summary>The MD5 text the client makes of a password (each byte as upper-case hex without padding).</summary>
        public static string Hash(string password)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(password)))
                    sb.Append(b.ToString("X"));
                return sb.ToString();
            }
        }
    }
}

/*
 * Joins three strings passed as objects into one string, through a small helper nested in the main
 * form.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Db = WCClient.Controllers.Db;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        private sealed class StringJoiner
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatThree(object first, object second, object third)
            {
                // Each argument must be a string or null: null adds nothing, while any other type
                // throws InvalidCastException.
                return string.Concat((string)first, (string)second, (string)third);
            }
        }
    }
}

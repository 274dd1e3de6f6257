/*
 * Execute reads an access token from the settings cache, adds it to the request data, and sends
 * the data through the owner's token HTTP request. If the reply is not a fixed string, it is
 * parsed as JSON and one of three owner callbacks is queued on the owner control's UI thread.
 * Converter.ToBoolean reads the reply's flag.
 */
namespace WCClient.Code.JSObjects
{
    public partial class JsMPCloudTaskObject : Chromium.WebBrowser.JSObject
    {
		private sealed partial class Converter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool ToBoolean(
				    object a
			) {
				return System.Convert.ToBoolean(a);
			}
		}
		private sealed class CloudTaskRequest
		{
            public Newtonsoft.Json.Linq.JObject data;
			public WCClient.Code.JSObjects.JsMPCloudTaskObject owner;
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void Execute(
			) {
				var a = global::WCClient.Code.SettingCacheManager.GetMPAccessToken(true);
				// Without a token nothing is sent and no callback runs.
				if (a == null)
				{
					return;
				}
				// JObject.Add throws on a key already present, so each data object supports one
				// Execute.
				this.data.Add((string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27540), (string)global::WCClient.Code.Common.CheckData.Check_String(a.token));
				var b = this.owner.nXUmOo7yJES.WeChat_Token_HttpRequest((string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(142732), this.data, "");
				// A reply equal to this fixed string ends silently.
				var d = string.Compare((string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27596), b) != 0;
				if (!d)
				{
					return;
				}
				// The cast yields null for JSON that is not an object, such as an array.
				var result = Newtonsoft.Json.JsonConvert.DeserializeObject(b) as Newtonsoft.Json.Linq.JObject;
				// BeginInvoke needs a live handle, so a closed control drops the result.
				if (!this.owner.nXUmOo7yJES.IsHandleCreated || this.owner.nXUmOo7yJES.IsDisposed)
				{
					return;
				}
				if (result == null)
				{
					this.owner.nXUmOo7yJES.BeginInvoke(new System.Action(this.owner.IH9mMX4cP2m));
					return;
				}
				// A missing key gives null, which Convert.ToBoolean turns into false, selecting
				// the else callback.
				if (Converter.ToBoolean(result[(string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27622)]))
				{
					this.owner.nXUmOo7yJES.BeginInvoke(new System.Action(this.owner.S0kmMN2xvXC));
				}
				else
				{
					this.owner.nXUmOo7yJES.BeginInvoke(new System.Action(this.owner.f8FmMTyZRpg));
				}
			}
		}
    }
}

/*
 * Imports a spreadsheet of quick-reply entries and uploads them to the server. SaveFile reads the
 * file into a DataTable based on the source code, reshapes some formats into DataImportReplay
 * rows, and checks the row count and required columns. It then posts the rows as JSON to the
 * account's importer endpoint. Message boxes and the final closeWin script call are queued onto
 * the webview's thread with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.DS;

namespace WCClient.Code.JSObjects
{
	/// <summary>
	/// Description of JsFastReplyObject.
	/// </summary>
	public partial class JsFastReplyObject : JSObject
	{
		/// <summary>
		/// 保存文件
		/// </summary>
		/// <param name="isource"></param>
		/// <param name="filename"></param>
		/// <param name="imode"></param>
		/// <param name="kind"></param>
		public bool SaveFile(int isource,string filename,int imode,int kind)
		{
			// isource picks the reader: 0 and 1 read the sheet named Sheet1, while 2 and 3 read
			// the default sheet and convert it. Any other value returns false at once with no
			// message.
			try{
				bool success=false;
				DataTable dt=null;
				if(isource==0){
					//Excel
					dt=NPOIHelper.ReadToDataTable(filename,"Sheet1");
				}
				else if(isource==1){
					//WPS
					dt=NPOIHelper.ReadToDataTable(filename,"Sheet1");
				}
				else if(isource==2){
					//Res
					dt=NPOIHelper.ReadToDataTable(filename);
					// This early empty check only runs for source 2, before its rows are
					// converted.
					if(dt==null || dt.Rows.Count==0){
						//出错
						this.webview.BeginInvoke(new Action(()=>{
							                         System.Windows.Forms.MessageBox.Show ("没有读取到配置信息!", "提示");
						                         }));
						return false;
					}
					DataImportReplay replay=new DataImportReplay();
					string mtype=string.Empty;
					string content=string.Empty;
					int md5=0;
					// Each row with a non-empty 类型 adds a row built from its own values.
					foreach(DataRow row in dt.Rows){
						if(!string.IsNullOrEmpty((string)row["类型"])){
							mtype=(string)row["类型"];
							content=(string)row["内容"];
							// MD5 must parse as an int, and the same value fills both Sort and
							// XMD5. A non-numeric cell throws and lands in the outer catch.
							md5=int.Parse(row["MD5"].ToString());
							DataRow item=replay.NewRow();
							item["Lib"]=0;
							
							item["Sort"]=md5;
							item["MType"]=mtype;
							if(string.IsNullOrEmpty(mtype)){
								item["Mtype"]="Local";
							}
							item["Name"]=string.Empty;
							item["XContent"]=content;
							item["XMD5"]=md5;
							replay.Rows.Add(item);
						}
					}
					dt=NPOIHelper.ReadToDataTable(replay);
				}
				else if(isource==3){
					//WPn
					DataTable source=NPOIHelper.ReadToDataTable(filename);
					string lib=string.Empty;
					string group=string.Empty;
					string title=string.Empty;
					try{
						DataImportReplay replay=new DataImportReplay();
						foreach(DataRow row in source.Rows){
							// A folder row with Lib 0 is added whenever 群分组 differs from the
							// previous row. For example, rows A, A, B give folder A, two items,
							// folder B and one item, five rows in all. Because group starts empty,
							// leading rows with an empty group get no folder row, and a group that
							// reappears later gets a second folder.
							if(group!=(string)row["群分组"]){
								//新建一个文件夹
								DataRow item=replay.NewRow();
								item["Lib"]=0;
								item["Sort"]=0;
								item["Mtype"]="Local";
								lib=(string)row["群分组"];
								item["Name"]=string.IsNullOrEmpty(lib)?"默认群分组":lib;
								item["XContent"]=string.Empty;
								item["XMD5"]=0;
								replay.Rows.Add(item);
								group=(string)row["群分组"];
							}
							DataRow dr=replay.NewRow();
							// Items refer to their folder by group name, and Sort is left unset.
							dr["Lib"]=group;
							title=(string)row["标题"];
							// An empty title leaves Name unset.
							if(!string.IsNullOrEmpty(title)){
								dr["Name"]=title;
							}
							dr["Mtype"]="Local";
							dr["XContent"]=(string)row["内容"];
							dr["XMD5"]=0;
							replay.Rows.Add(dr);
						}
						//匹配得到结果
						dt=NPOIHelper.ReadToDataTable(replay);
					}
					catch{
						this.webview.BeginInvoke(new Action(()=>{
							                         System.Windows.Forms.MessageBox.Show ("读取Excel出错!", "提示");
						                         }));
						return false;
					}
				}
				else{
					return false;
				}
				if(dt==null || dt.Rows.Count==0){
					this.webview.BeginInvoke(new Action(()=>{
						                         System.Windows.Forms.MessageBox.Show ("没有读取到配置信息!", "提示");
					                         }));
					return false;
				}
				// The limit counts converted rows, so for source 3 the folder rows count toward
				// 500.
				if(dt.Rows.Count>500){
					this.webview.BeginInvoke(new Action(()=>{
						                         System.Windows.Forms.MessageBox.Show ("导入的数据不能超过500行!", "提示");
					                         }));
					return false;
				}
				// Sort is required along with the four content columns, so sheets from sources 0
				// and 1 must already carry these headers.
				if(!(dt.Columns.Contains("Mtype")&&dt.Columns.Contains("XContent")&&dt.Columns.Contains("Name")&&dt.Columns.Contains("Lib"))
				   || !(dt.Columns.Contains("Sort"))){
					this.webview.BeginInvoke(new Action(()=>{
						                         System.Windows.Forms.MessageBox.Show ("没有读取到数据!", "提示");
					                         }));
					return false;
				}
				JArray array=new JArray();
				if(dt!=null && dt.Rows.Count>0){
					foreach(DataRow dr in dt.Rows){
						JObject item=new JObject();
						// Each cell is serialized on its own, so a Name of abc is stored as the
						// string "abc" with its quotes. The array is then serialized again into
						// lst.
						item.Add("Sort",JsonConvert.SerializeObject(dr["Sort"]));
						item.Add("Lib",JsonConvert.SerializeObject(dr["Lib"]));
						item.Add("Name",JsonConvert.SerializeObject(dr["Name"]));
						item.Add("Mtype",JsonConvert.SerializeObject(dr["Mtype"]));
						item.Add("XContent",JsonConvert.SerializeObject(dr["XContent"]));
						item.Add("XMD5",JsonConvert.SerializeObject(dr["XMD5"]));
						array.Add(item); 
					}
				}
				Dictionary<string,string> dict=new Dictionary<string, string>();
				dict.Add("lst",JsonConvert.SerializeObject(array, Formatting.None));
				dict.Add("imode",imode.ToString());
				dict.Add("kind",kind.ToString());
				// The tick count makes each request URL distinct.
				string url=Config.ServerURL+"ClientData/"+Config.AccountID+"/WPnImporter/"+DateTime.Now.Ticks;
				string data=RequestCommon.HttpGetData(url,"uploadDataPut",dict);
				success=false;
				JObject jb=null;
				// Success needs a reply other than the literal Error whose message field is
				// non-empty. A reply that is not a JSON object throws and reaches the outer catch.
				if("Error"!=data){
					jb=JsonConvert.DeserializeObject(data) as JObject;
					if(!string.IsNullOrEmpty((string)jb.GetValue("message"))){
						success=true;
					}
				}
				// The page is only told while the webview is alive. closeWin gets either 'Success'
				// or false with a message.
				if(!this.webview.IsDisposed && !this.webview.Disposing){
					this.webview.BeginInvoke(new Action(()=>{
						                         if(success){
						                         	this.webview.ExecuteScriptAsync("closeWin","'Success'");
						                         }
						                         else{
						                         	this.webview.ExecuteScriptAsync("closeWin","false,'操作失败!'");	
						                         }
					                         }));
				}
			}
			catch(Exception ex){
				this.webview.BeginInvoke(new Action(()=>{
					                         System.Windows.Forms.MessageBox.Show ("系统错误!", "提示");
				                         }));
				// Any exception shows a generic box and is logged with its full text.
				LogHelper.Error("LogError",ex.ToString());
			}
			// Every path returns false, even after a successful upload, so the result reaches the
			// page only through closeWin.
			return false;
		}
	}
}

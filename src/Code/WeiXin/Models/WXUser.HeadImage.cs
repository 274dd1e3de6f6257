/*
 * Fetches a user's head image through the chat service registered for Owner and caches it as a
 * JPEG file, setting FriendLabel from FriendID once that file already exists or has been saved.
 */
using System;
using System.Drawing;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.Common;

namespace WCClient.Code.WeiXin.Models
{
	public partial class WXUser
	{
		private void SaveHeadImage(string iconfile)
		{
			try
			{
				var chatService = (ChatService)GlobalService.GetService(Owner);
				if (chatService == null)
					return;
				// An existing file counts as the cached image, so nothing is downloaded again.
				if (System.IO.File.Exists(iconfile))
				{
					FriendLabel = FriendID + "";
					return;
				}
				Image image = null;
				if (UserName.Contains(""))
					image = chatService.GetHeadImg(UserName);
				else
					image = chatService.GetIcon(UserName);
				if (image != null)
				{
					image.Save(iconfile, System.Drawing.Imaging.ImageFormat.Jpeg);
					FriendLabel = FriendID + "";
				}
			}
			catch (Exception error)
			{
				// Failures from the lookup, download or save are logged and not rethrown.
				LogHelper.Log("无法取得头像" + error.ToString());
			}
		}
	}
}

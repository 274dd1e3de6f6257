// Stand-in for the embedded Chromium engine's namespace Chromium.Event (event arguments and handler delegates).
using System;

namespace Chromium.Event
{
    public delegate void CfxOnLoadEndEventHandler(object sender, CfxOnLoadEndEventArgs e);
    public delegate void CfxOnBeforePopupEventHandler(object sender, CfxOnBeforePopupEventArgs e);
    public delegate void CfxOnBeforeResourceLoadEventHandler(object sender, CfxOnBeforeResourceLoadEventArgs e);
    public delegate void CfxOnDragEnterEventHandler(object sender, CfxOnDragEnterEventArgs e);
    public delegate void CfxOnBeforeContextMenuEventHandler(object sender, CfxOnBeforeContextMenuEventArgs e);
    public delegate void CfxOnContextMenuCommandEventHandler(object sender, CfxOnContextMenuCommandEventArgs e);
    public delegate void CfxProcessRequestEventHandler(object sender, CfxProcessRequestEventArgs e);
    public delegate void CfxGetResponseHeadersEventHandler(object sender, CfxGetResponseHeadersEventArgs e);
    public delegate void CfxReadResponseEventHandler(object sender, CfxReadResponseEventArgs e);

    public class CfxEventArgs : EventArgs
    {
    }

    public class CfxOnLoadEndEventArgs : CfxEventArgs
    {
        internal CfxOnLoadEndEventArgs(CfxBrowser browser, CfxFrame frame)
        {
            Browser = browser;
            Frame = frame;
        }

        public CfxBrowser Browser { get; }

        public CfxFrame Frame { get; }
    }

    public class CfxOnBeforeCloseEventArgs : CfxEventArgs
    {
        public CfxBrowser Browser { get; set; }
    }

    public class CfxOnBeforePopupEventArgs : CfxEventArgs
    {
        public string TargetUrl { get; set; }

        public bool Handled { get; set; }

        public void SetReturnValue(bool value)
        {
            Handled = value;
        }
    }

    public class CfxOnBeforeResourceLoadEventArgs : CfxEventArgs
    {
        public CfxRequest Request { get; set; }

        public CfxRequestCallback Callback { get; set; }
    }

    public class CfxOnDragEnterEventArgs : CfxEventArgs
    {
        public void SetReturnValue(bool value)
        {
        }
    }

    public class CfxOnBeforeContextMenuEventArgs : CfxEventArgs
    {
        public CfxContextMenuParams Params { get; set; }

        public CfxMenuModel Model { get; set; }
    }

    public class CfxOnContextMenuCommandEventArgs : CfxEventArgs
    {
        public int CommandId { get; set; }
    }

    public class CfxGetResourceHandlerEventArgs : CfxEventArgs
    {
        public CfxRequest Request { get; set; }

        public string Url
        {
            get { return Request == null ? null : Request.Url; }
        }

        public void SetReturnValue(CfxResourceHandler handler)
        {
        }
    }

    public class CfxProcessRequestEventArgs : CfxEventArgs
    {
        public CfxCallback Callback { get; set; }

        public void SetReturnValue(bool value)
        {
        }
    }

    public class CfxGetResponseHeadersEventArgs : CfxEventArgs
    {
        public CfxResponse Response { get; set; }

        public CfxResponse ResponseHeaders
        {
            get { return Response; }
        }

        public long ResponseLength { get; set; }

        public void SetReturnValue(long responseLength)
        {
            ResponseLength = responseLength;
        }
    }

    public class CfxReadResponseEventArgs : CfxEventArgs
    {
        public IntPtr DataOut { get; set; }

        public int BytesToRead { get; set; }

        public int BytesRead { get; set; }

        public void SetReturnValue(bool value)
        {
        }
    }
}

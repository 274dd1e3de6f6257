/*
 * Exposes a JavaScript object to the embedded Chromium page, backed by a frmInteractive form. The
 * constructor first stores the form, then registers two native functions, named by JsGlobalFunc
 * constants, on this object. Each function's Execute event is wired to a C# handler: one for the
 * red group list and one for opening the add-red dialog. When page script calls either name, the
 * matching handler runs with the V8 execute event arguments.
 */
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Forms;
using Newtonsoft.Json;
using System.IO;
using System.Drawing;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterRedObject : JSObject
    {
        /// <summary>
        /// Internal, so only code in this assembly can create the object; it needs the owning form
        /// for its lifetime.
        /// </summary>
        internal JsInterRedObject(frmInteractive frm)
        {
            // The form is stored before any function is registered, so a handler that reads frm
            // never sees it unset. Each AddFunction call adds a named function to this object, and
            // += attaches a handler to that function's Execute event. A function added this way
            // with no handler attached would do nothing when page script calls it.
            this.frm = frm;
            // 注释掉的函数不绑定：聚合过期、查找二维码、素材、隐藏/显示边框、JS_CALL_8/9/13 的处理方法哪里都没有，
            // 其余七个(绑定文字/图片/批次、保存图片、选图、截图、最小化)调用的窗体方法(BindText、BandTask、setMinBox、
            // regional_screenshot、CallBackBrowserImageToJS、chooseFileCallBack、MainBrowser ...)也哪里都没有，
            // 绑定即是编造；那七个处理方法见 JsInterRedObject.Unbound.cs(不编译)。红包批次列表与添加见 JsInterRedObject.Groups.cs
            // this.AddFunction(JsGlobalFunc.JS_AGGREGATE_EXPIRES).Execute += new CfrV8HandlerExecuteEventHandler(aggregate_expires);
            // this.AddFunction(JsGlobalFunc.JS_OPEN_QRFIND_DIALOG).Execute += new CfrV8HandlerExecuteEventHandler(openQrfindDialog);
            this.AddFunction(JsGlobalFunc.JS_GET_REDGROUPS).Execute += new CfrV8HandlerExecuteEventHandler(getRedGroups);
            // this.AddFunction(JsGlobalFunc.JS_SET_MATERIAL_FROM_LITCLIENT).Execute += new CfrV8HandlerExecuteEventHandler(SetMaterialFromLitClient);
            // this.AddFunction(JsGlobalFunc.JS_HIDE_BORDER).Execute += new CfrV8HandlerExecuteEventHandler(hideBorder);
            // this.AddFunction(JsGlobalFunc.JS_SHOW_BORDER).Execute += new CfrV8HandlerExecuteEventHandler(showBorder);
            this.AddFunction(JsGlobalFunc.JS_OPEN_ADD_RED_DIALOG).Execute += new CfrV8HandlerExecuteEventHandler(openAddRedDialog);
            // this.AddFunction(JsGlobalFunc.JS_CALL_8).Execute += new CfrV8HandlerExecuteEventHandler(onJsCall8);
            // this.AddFunction(JsGlobalFunc.JS_CALL_9).Execute += new CfrV8HandlerExecuteEventHandler(onJsCall9);
            // this.AddFunction(JsGlobalFunc.JS_SET_MIN_BOX).Execute += new CfrV8HandlerExecuteEventHandler(setMinBox);
            // this.AddFunction(JsGlobalFunc.JS_BIND_SELECTEDREDTASK).Execute += new CfrV8HandlerExecuteEventHandler(bind_selectedRedTask);
            // this.AddFunction(JsGlobalFunc.JS_SAVE_FILE_NAME).Execute += new CfrV8HandlerExecuteEventHandler(saveFileName);
            // this.AddFunction(JsGlobalFunc.JS_CALL_13).Execute += new CfrV8HandlerExecuteEventHandler(onJsCall13);
            // this.AddFunction(JsGlobalFunc.JS_BIND_IMG).Execute += new CfrV8HandlerExecuteEventHandler(bindImg);
            // this.AddFunction(JsGlobalFunc.JS_REGIONAL_SCREEN_CAPTURE).Execute += new CfrV8HandlerExecuteEventHandler(regional_screen_capture);
            // this.AddFunction(JsGlobalFunc.JS_OPEN_IMGPICKER_DIALOG).Execute += new CfrV8HandlerExecuteEventHandler(openImgPickerDialog);
            // this.AddFunction(JsGlobalFunc.JS_BIND_TXT).Execute += new CfrV8HandlerExecuteEventHandler(bindText);
        }
    }
}

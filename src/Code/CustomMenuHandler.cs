/*
 * Replaces the browser's default right-click menu with a smaller edit menu built from the
 * edit-state and type flags that the Chromium context-menu event supplies. Item labels come from
 * WCClientResource. Both handlers are static event callbacks. Each one catches any exception,
 * writes it to LogHelper with the handler name as a prefix, and does not rethrow it.
 */
using Chromium;
using Chromium.Event;
using System;
using WCClient.Code.Common;

namespace WCClient.Code
{
    public class CustomMenuHandler
    {
        /// <summary>
        /// 监听事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void ContextMenuHandler_OnContextMenuCommand(object sender, CfxOnContextMenuCommandEventArgs e)
        {
            bool isSelected;
            try
            {
                isSelected = e.CommandId == 1;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the command event returns normally
                // even when reading its arguments fails.
                LogHelper.Log(" - ContextMenuHandler_OnContextMenuCommand: " + ex.ToString());
            }
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void ContextMenuHandler_OnBeforeContextMenu(object sender, CfxOnBeforeContextMenuEventArgs e)
        {
            try
            {
                // Clearing first discards every default entry, so the menu holds only the items
                // added below.
                e.Model.Clear(); // 清空菜单

                CfxContextMenuEditStateFlags editStateFlags;
                CfxContextMenuTypeFlags typeFlags;

                CfxContextMenuMediaType mediaType = e.Params.MediaType;

                // 获取编辑状态
                editStateFlags = e.Params.EditStateFlags;

                // 获取类型
                typeFlags = e.Params.TypeFlags;

                // A nonzero bitwise AND means the Editable flag is set.
                bool isEditable = (typeFlags & CfxContextMenuTypeFlags.Editable) > 0;

                // 编辑菜单
                bool canUndo = isEditable && (editStateFlags & CfxContextMenuEditStateFlags.CanUndo) > 0;
                bool canCut = (editStateFlags & CfxContextMenuEditStateFlags.CanCut) > 0;
                bool canCopy = (editStateFlags & CfxContextMenuEditStateFlags.CanCopy) > 0;
                bool canPaste = (editStateFlags & CfxContextMenuEditStateFlags.CanPaste) > 0;
                bool canDelete = (editStateFlags & CfxContextMenuEditStateFlags.CanDelete) > 0;
                bool canSelectAll = isEditable && (editStateFlags & CfxContextMenuEditStateFlags.CanSelectAll) > 0;

                if (canUndo)
                {
                    e.Model.AddItem((int)CfxMenuId.Undo, WCClientResource.RightMenu_Undo);
                    // This separator follows Undo even when no clipboard item comes after it.
                    e.Model.AddSeparator();
                }

                if (canCut)
                {
                    e.Model.AddItem((int)CfxMenuId.Cut, WCClientResource.RightMenu_Cut);
                }

                if (canCopy)
                {
                    e.Model.AddItem((int)CfxMenuId.Copy, WCClientResource.RightMenu_Copy);
                }

                if (canPaste)
                {
                    e.Model.AddItem((int)CfxMenuId.Paste, WCClientResource.RightMenu_Paste);
                }

                if (canDelete)
                {
                    e.Model.AddItem((int)CfxMenuId.Delete, WCClientResource.RightMenu_Delete);
                }

                if (canSelectAll)
                {
                    // The separator is added only when earlier items exist, so Select All never
                    // appears under a leading separator.
                    int count = e.Model.Count;
                    if (count > 0)
                    {
                        e.Model.AddSeparator();
                    }

                    e.Model.AddItem((int)CfxMenuId.SelectAll, WCClientResource.RightMenu_SelectAll);
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through leaves whatever items were already added in the
                // model.
                LogHelper.Log(" - ContextMenuHandler_OnBeforeContextMenu: " + ex.ToString());
            }
        }
    }
}

using ChromeUI;
using ChromeUI.Bases;
using ChromeUI.Controls;
using System.Web;
using Net;
using Net.FormiumCore;
using Net.HtmlUI;
using Net.SystemNative;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Management;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;
using Microsoft.CSharp;

using NPOI.XSSF.UserModel;
using NPOI.XSSF.Util;

using WeltaLia.Code;
using WeltaLia.Code.Common;
using WeltaLia.Code.Models.Response;
using WeltaLia.Code.Models;
using WeltaLia.Code.Models.Requests;
using WeltaLia.Code.Models.Response.sp_repair_GetData_Response;
using WeltaLia.Code.Models.Response.sp_repair_add_Response;
using WeltaLia.Code.Models.Response.sp_repair_After_use_Response;
using WeltaLia.Code.Models.Response.sp_repair_After_use_add_Response;
using WeltaLia.Code.Models.Response.sp_repair_After_use_detail_get_Response;
using WeltaLia.Code.Models.Response.sp_repair_Fault_type_Response;
using WeltaLia.Code.Models.Response.Base;
using WeltaLia.Code.Models.Response.general_operation_line_Response;
using WeltaLia.Code.Models.Response.general_operation_line_position_Response;
using WeltaLia.Code.Models.Response.general_operation_line_position_control_Response;
using WeltaLia.Code.Models.Response.general_operation_line_position_list_Response;
using WeltaLia.Code.Models.Response.general_operation_line_position_parameter_Response;
using WeltaLia.Code.Models.Response.general_operation_line_position_parameter_detail_Response;
using WeltaLia.Code.Models.Response.general_operation_line_position_port_Response;
using WeltaLia.Code.Models.Response.general_operation_line_position_setting_Response;
using WeltaLia.Code.Models.Response.general_operation_line_position_transfer_Response;
using WeltaLia.Code.Models.Response.general_operation_model_list_Response;
using WeltaLia.Code.Models.Response.general_operation_order_list_Response;
using WeltaLia.Code.Models.Response.general_operation_order_line_Response;
using WeltaLia.Code.Models.Response.general_operation_update_time_Response;
using WeltaLia.Code.Models.Response.general_operation_registered_account_Response;
using WeltaLia.Code.Models.Response.general_operation_model_detail_parameter_Response;
using WeltaLia.Code.Models.Response.general_operation_product_line_Response;
using WeltaLia.Code.Models.Response.general_operation_production_comparison_list_Response;
using WeltaLia.Code.Models.Response.general_operation_production_difference_Response;
using WeltaLia.Code.Models.Response.general_operation_production_line_difference_Response;
using WeltaLia.Code.Models.Response.general_operation_production_comparison_renewal_Response;
using WeltaLia.Code.Models.Response.general_operation_sys_user_account_Response;
using WeltaLia.Code.Models.Response.general_operation_business_product_representative_Response;
using WeltaLia.Code.Models.Response.general_operation_business_product_meter_signal_Response;
using WeltaLia.Code.Models.Response.general_operation_work_shift_Response;
using WeltaLia.Code.Models.Response.production_area_Response;
using WeltaLia.Code.Models.Response.production_site_Response;
using WeltaLia.Code.Models.Response.attributes_Response;
using WeltaLia.Code.Models.Response.sp_repair_Fault_type_edit_Response;
using WeltaLia.Code.Models.Response.sp_repair_After_use_edit_Response;
using WeltaLia.Code.Models.Response.in_page_search_Response;
using WeltaLia.Code.Models.Response.sp_repair_After_use_reject_Response;
using WeltaLia.Code.Models.Response.in_button_key_response_Response;
using WeltaLia.Code.Models.Response.in_username_login_Response;
using WeltaLia.Code.Models.Response.sp_repair_list_Response;
using WeltaLia.Code.Models.Response.sp_repair_partialdelivery_no_Response;
using WeltaLia.Code.Models.Response.sp_repair_change_inspector_Response;
using WeltaLia.Code.Models.Response.general_operation_product_line_list_Response;
using WeltaLia.Code.Models.Response.general_operation_line_all_sn_Response;
using WeltaLia.Code.Models.Response.Agents_Response;
using WeltaLia.Code.Models.Response.market_agents_Response;
using WeltaLia.Code.Models.Response.general_operation_syn_model_data_Response;
using WeltaLia.Code.Models.Response.general_operation_syn_line_position_control_Response;
using WeltaLia.Code.Models.Response.general_operation_use_left_space_Response;
using WeltaLia.Code.Models.Response.general_operation_production_comparison_update_Response;
using WeltaLia.Code.Models.Response.production_comparison_approval_person_Response;
using WeltaLia.Code.Models.Response.general_operation_copy_myself_production_comparison_Response;
using WeltaLia.Code.Models.Response.general_operation_get_order_by_model_Response;
using WeltaLia.Code.Models.Response.general_operation_model_valid_status_Response;
using WeltaLia.Code.Models.Response.general_operation_production_comparison_Response;
using WeltaLia.Code.Models.Response.login_Response;
using WeltaLia.Code.Models.Response.cus_return_detail_Response;
using WeltaLia.Code.Models.Response.cus_return_save_Response;
using WeltaLia.Code.Models.Response.in_update_submit_Response;
using WeltaLia.Code.Models.Response.cus_return_divided_Response;
using WeltaLia.Code.Models.Response.cus_sn_return_audit_Response;
using WeltaLia.Code.Models.Response.cus_sn_return_submit_Response;
using WeltaLia.Code.Models.Response.cus_return_list_Response;
using WeltaLia.Code.Models.Response.cus_sn_return_submit_new_Response;
using WeltaLia.Code.Models.Response.cus_send_fault_info_Response;
using WeltaLia.Code.Models.Response.cus_send_repair_info_Response;
using WeltaLia.Code.Models.Response.cus_send_fault_save_Response;
using WeltaLia.Code.Models.Response.Repair_Fault_Type_List_Response;
using WeltaLia.Code.Models.Response.order_list_Response;
using WeltaLia.Code.Models.Response.cus_send_fault_submit_Response;
using WeltaLia.Code.Models.Response.s_uploadfile_Response;
using WeltaLia.Code.Models.Response.cus_send_repair_list_Response;
using WeltaLia.Code.Models.Response.cus_repair_part_add_Response;
using WeltaLia.Code.Models.Response.Upload_Response;
using WeltaLia.Code.Models.Response.cus_repair_audit_Response;
using WeltaLia.Code.Models.Response.cus_repair_order_list_Response;
using WeltaLia.Code.Models.Response.cus_repair_bill_list_Response;
using WeltaLia.Code.Models.Response.cus_customer_contacts_list_Response;
using WeltaLia.Code.Models.Response.cus_customer_contacts_add_Response;
using WeltaLia.Code.Models.Response.cus_return_list_Response1;
using WeltaLia.Code.Models.Response.cus_repair_call_list_Response;
using WeltaLia.Code.Models.Response.cus_process_line_Response;
using WeltaLia.Code.Models.Response.cus_delivery_order_list_Response;
using WeltaLia.Code.Models.Response.Inspection_transaction_result_get_Response;
using WeltaLia.Code.Models.Response.health_report_model_detail_Response;
using WeltaLia.Code.Models.Response.cus_find_inspection_result_Response;
using WeltaLia.Code.Models.Response.Well_Searched_Response;
using WeltaLia.Code.Models.Response.FactoryTestingRecord_Model_Response;
using WeltaLia.Code.Models.Response.general_operation_model_factory_test_detail_Response;
using WeltaLia.Code.Models.Response.GetProcessRouteLine_Response;
using WeltaLia.Code.Models.Response.Security_Password_Response;
using WeltaLia.Code.Models.Response.rmo_change_line_Response;
using WeltaLia.Code.Models.Response.operation_line_day_Response;
using WeltaLia.Code.Models.Response.general_operation_line_refresh_sn_Response;
using WeltaLia.Code.Models.Response.Repair_Fault_Type2_List_Response;
using WeltaLia.Code.Models.Response.Generic_type_board_Response;
using WeltaLia.Code.Models.Response.Generic_type_Response;
using WeltaLia.Code.Models.Response.Accessories_description_Response;
using ChromeUI.Forms;

namespace WeltaLia.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Holds what one upload batch needs. Upload dereferences form, session and uploads without
        /// checks, so all must be set before it runs; a null there ends up in the catch block and
        /// is only logged.
        /// </summary>
        private sealed class UploadImagesState
        {
            internal frmMain form;

            internal WeltaLia.Code.Models.SessionItem session;

            internal string[] uploads;

            internal string visitorid;

            /// <summary>
            /// Looks up a text by its numeric id; every key, suffix and URL piece below comes from
            /// here.
            /// </summary>
            private static string ResourceText(int id)
            {
                return (string)eGKGIohuK8adWFBgua2.FOQOSLhbqvC0NQ6NWND.U9fJSWxMdrP(id);
            }

            internal void Upload()
            {
                // Any exception ends the whole batch: it is logged and the window gets no
                // completion call.
                try
                {
                    // Shared across the loop; once one file succeeds the flag stays true, even if
                    // a later file stops the batch.
                    UploadCompletion completion = new UploadCompletion();
                    completion.success = false;
                    string[] files = uploads;
                    for (int index = 0; index < files.Length; index++)
                    {
                        string path = files[index];
                        FileInfo file = new FileInfo(path);
                        // Only files whose extension matches go through the conversion. Their size
                        // is limited by Send_Pic_Size_Max; other files skip that check.
                        if (file.Extension.EndsWith(ResourceText(88392), StringComparison.OrdinalIgnoreCase))
                        {
                            // Replace removes every occurrence, not just the trailing one. The
                            // name is lowercased, so two sources that differ only in case map to
                            // the same cache file and the later one overwrites it.
                            string convertedPath = Path.Combine(WeltaLia.Code.Config.CacheImageDir, file.Name.ToLower().Replace(ResourceText(88392), "") + ResourceText(19418));
                            // A failed conversion stops the batch. Files after it are not sent,
                            // and OnUploaded is not posted.
                            if (!WeltaLia.Code.Common.CImageLibrary.SaveBmpToJpg(path, convertedPath))
                            {
                                return;
                            }
                            path = convertedPath;
                            // Re-read so that the length and pixel-size checks below measure the
                            // converted copy, not the source.
                            file = new FileInfo(path);
                            if (file.Length > WeltaLia.Code.Config.Send_Pic_Size_Max)
                            {
                                // BeginInvoke throws if the window handle does not exist yet,
                                // hence the guard. The same guard is used for the completion call
                                // below.
                                if (form.IsHandleCreated && !form.IsDisposed)
                                {
                                    form.BeginInvoke(new Action(form.QHUFZbaLmw));
                                }
                                // A converted file that is still too large ends the batch here.
                                // OnUploaded is not posted for this batch.
                                return;
                            }
                        }

                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        // A fresh GUID per file, so each post carries its own value.
                        parameters.Add(ResourceText(25226), WeltaLia.Code.Common.StringHelper.GetGuidLongString());
                        parameters.Add(ResourceText(8570), session.sessionid.ToString());
                        parameters.Add(ResourceText(8504), visitorid);
                        parameters.Add(ResourceText(14702), session.accessway.ToString());
                        // The tick count makes every request URL different, even for repeated
                        // files.
                        string url = WeltaLia.Code.Config.ServerURL + ResourceText(113214) + WeltaLia.Code.Config.AccountID + ResourceText(10704) + DateTime.Now.Ticks;
                        string response = string.Empty;
                        Size size = WeltaLia.Code.Common.CImageLibrary.GetImageSize(path);
                        // The limit applies only when accessway is 10, and the comparison is
                        // strict. A 2000x900 picture counts as oversized; a 1500x1500 one does
                        // not.
                        bool isOversized = session.accessway == 10 && (size.Width > 1500 || size.Height > 1500);

                        // Three paths. A file at or below Pic_Normal_Size_Max that is not
                        // oversized is sent as it is. A larger file at or below Pic_Size_Max is
                        // recompressed at quality 50. Anything above Pic_Size_Max, or oversized,
                        // is sent as an 800x1024 thumbnail.
                        if (file.Length > WeltaLia.Code.Config.Pic_Normal_Size_Max || isOversized)
                        {
                            byte[] bytes = null;
                            if (file.Length > WeltaLia.Code.Config.Pic_Size_Max || isOversized)
                            {
                                bytes = WeltaLia.Code.Common.CImageLibrary.GetThumbnail(path, 800, 1024);
                            }
                            else
                            {
                                bytes = WeltaLia.Code.Common.CImageLibrary.CompressToBytes(path, 50L);
                            }
                            // This overload sends the prepared bytes; path is still passed
                            // alongside them.
                            response = WeltaLia.Code.RequestCommon.HttpGetData(url, ResourceText(378708), bytes, path, parameters);
                        }
                        else
                        {
                            response = WeltaLia.Code.RequestCommon.HttpGetData(url, ResourceText(378708), path, parameters);
                        }

                        // A response equal to this text counts as neither success nor stop, and
                        // the loop moves on to the next file.
                        if (string.Compare(ResourceText(27320), response) != 0)
                        {
                            // If the response is not a JSON object, json is null and the indexer
                            // throws, which lands in the catch block. Malformed JSON throws during
                            // parsing.
                            JObject json = JsonConvert.DeserializeObject(response) as JObject;
                            if (WeltaLia.Code.Common.CheckData.Check_Bool(json[ResourceText(27346)]))
                            {
                                // When the flag is true, the remaining files are skipped. The
                                // completion is still posted, with success reflecting the earlier
                                // files.
                                break;
                            }
                            completion.success = true;
                        }
                    }

                    // Reached after the loop ends or after the break above, but never after an
                    // early return.
                    if (form.IsHandleCreated && !form.IsDisposed)
                    {
                        form.BeginInvoke(new Action(completion.OnUploaded));
                    }
                }
                catch (Exception ex)
                {
                    WeltaLia.Code.Common.LogHelper.Log(ResourceText(25700) + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Posted to the window's UI thread through BeginInvoke once a batch runs to the end of its
        /// loop.
        /// </summary>
        private sealed class UploadCompletion
        {
            internal bool success;

            internal void OnUploaded()
            {
                // False when no file in the batch got a usable response before the loop ended.
                if (!success)
                {
                    return;
                }
            }
        }

        private sealed class CallbackState
        {
        }
    }
}

/*
 * Converts between 64-bit permission bitmasks and the member names of several permission enums
 * (account, operator, GZH, XCX and account module). The Get...String methods walk an enum's values
 * and join the names of the members set in a mask. The Get...Permission methods go the other way:
 * they split a comma list, parse each name with the matching Get...Target method, test it with a
 * Check method and OR it in with an Add method. Add, Remove and Check are plain bit operations on
 * a long, and the class has no fields, so all methods are static and can be called in any order.
 */
using System;

namespace WCClient.Code
{
    /// <summary>
    /// 权限帮助类
    /// <para>1.在原有权限数值的基础上（int32）扩充至64位，功能不变</para>
    /// <para>2.提供方法扩充更多功能</para>
    /// <para>3.保持原有方法，用以兼容旧程序</para>
    /// <para>4.权限字串存储，用以实现多级权限定制</para>
    /// </summary>
    public class PermissionHelper
    {
        /// <summary>
        /// 获取对象用到的权限项目的名字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetAccountPermissionString(long value)
        {
            // An empty string is returned when no member matches. Each match appends its name and
            // a comma, which leaves a trailing comma (e.g. "name1,name2,"); the parsing methods
            // drop it through RemoveEmptyEntries.
            string retstr = string.Empty;

            // Enum.GetValues returns members sorted by their unsigned binary value, so names come
            // out in ascending flag order, not in the order they were granted.
            foreach (EnumAccountPermission item in Enum.GetValues(typeof(EnumAccountPermission)))
            {
                // The all member is left out of the listing, so a mask is reported only through
                // the other members.
                if ((item == EnumAccountPermission.all))
                {
                    continue;
                }
                // A member is listed when it shares any bit with the mask. A member with value
                // zero never passes, because 0 & x is 0. Example: mask 5 matches members 1 and 4
                // but not 2.
                if ((item & (EnumAccountPermission)value) > 0)
                {
                    retstr += item.ToString() + ",";
                }

            }
            return retstr;
        }
        /// <summary>
        /// 获取操作员用到的权限项目的名字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetOperatorPermissionString(long value)
        {
            string retstr = string.Empty;

            // Same walk as the account version, over the operator enum. The list it builds can be
            // fed back into GetOperatorPermission.
            foreach (EnumOperatorPermission item in Enum.GetValues(typeof(EnumOperatorPermission)))
            {
                if ((item == EnumOperatorPermission.all))
                {
                    continue;
                }
                if ((item & (EnumOperatorPermission)value) > 0)
                {
                    retstr += item.ToString() + ",";
                }

            }
            return retstr;
        }
        /// <summary>
        /// 获取公众号用到的权限项目的名字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetGZHPermissionString(long value)
        {
            string retstr = string.Empty;

            // Same walk over the GZH enum; the result pairs with GetGZHPermission.
            foreach (EnumGZHPermission item in Enum.GetValues(typeof(EnumGZHPermission)))
            {
                if ((item == EnumGZHPermission.all))
                {
                    continue;
                }
                if ((item & (EnumGZHPermission)value) > 0)
                {
                    retstr += item.ToString() + ",";
                }

            }
            return retstr;
        }
        /// <summary>
        /// 获取小程序用到的权限项目的名字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetXCXPermissionString(long value)
        {
            string retstr = string.Empty;

            // Same walk over the XCX enum; the result pairs with GetXCXPermission.
            foreach (EnumXCXPermission item in Enum.GetValues(typeof(EnumXCXPermission)))
            {
                if ((item == EnumXCXPermission.all))
                {
                    continue;
                }
                if ((item & (EnumXCXPermission)value) > 0)
                {
                    retstr += item.ToString() + ",";
                }

            }
            return retstr;
        }
        /// <summary>
        /// 获取对象用到的权限项目的名字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetAccountModuleString(long value)
        {
            string retstr = string.Empty;

            // Same walk over the account module enum.
            foreach (EnumAccountModule item in Enum.GetValues(typeof(EnumAccountModule)))
            {
                if ((item == EnumAccountModule.all))
                {
                    continue;
                }
                if ((item & (EnumAccountModule)value) > 0)
                {
                    retstr += item.ToString() + ",";
                }

            }
            return retstr;
        }


        /// <summary>
        /// 通过一个字符串来获取操作员的权限值
        /// </summary>
        /// <param name="permissionstr"></param>
        /// <returns></returns>
        public static long GetOperatorPermission(string permissionstr)
        {
            // Starts at 0, so an empty or comma-only string yields no permissions.
            long retv = 0;
            // RemoveEmptyEntries ignores empty pieces, such as the trailing comma from
            // GetOperatorPermissionString or a doubled ",,". A null string throws here before any
            // parsing.
            string[] pervstr = permissionstr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (pervstr.Length > 0)
            {
                foreach (string str in pervstr)
                {
                    // Parsing is by name, so a name that is not in the enum throws from Enum.Parse
                    // and aborts the whole conversion rather than being skipped.
                    EnumOperatorPermission val = GetTarget(str);
                    // Zero and all are never added, and a value sharing any bit with retv is
                    // skipped. Because OR is idempotent, a repeated name such as "X,X" gives the
                    // same result as "X".
                    if ((long)val != 0 && val != EnumOperatorPermission.all && !CheckPermission(retv, val))
                    {
                        retv = AddPermission(retv, val);
                    }
                }
            }
            return retv;
        }
        /// <summary>
        /// 通过一个字符串来获取公众号的权限值
        /// </summary>
        /// <param name="permissionstr"></param>
        /// <returns></returns>
        public static long GetGZHPermission(string permissionstr)
        {
            long retv = 0;
            string[] pervstr = permissionstr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (pervstr.Length > 0)
            {
                foreach (string str in pervstr)
                {
                    // Same steps as GetOperatorPermission, but parsing and testing against the GZH
                    // enum.
                    EnumGZHPermission val = GetGZHTarget(str);
                    if ((long)val != 0 && val != EnumGZHPermission.all && !CheckGZHPermission(retv, val))
                    {
                        retv = AddGZHPermission(retv, val);
                    }
                }
            }
            return retv;
        }
        /// <summary>
        /// 通过一个字符串来获取小程序的权限值
        /// </summary>
        /// <param name="permissionstr"></param>
        /// <returns></returns>
        public static long GetXCXPermission(string permissionstr)
        {
            long retv = 0;
            string[] pervstr = permissionstr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (pervstr.Length > 0)
            {
                foreach (string str in pervstr)
                {
                    // Same steps as GetOperatorPermission, but parsing and testing against the XCX
                    // enum.
                    EnumXCXPermission val = GetXCXTarget(str);
                    if ((long)val != 0 && val != EnumXCXPermission.all && !CheckXCXPermission(retv, val))
                    {
                        retv = AddXCXPermission(retv, val);
                    }
                }
            }
            return retv;
        }



        /// <summary>
        /// 获取公众号的权限项目
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static EnumGZHPermission GetGZHTarget(string name)
        {
            Type t = typeof(EnumGZHPermission);
            // Enum.Parse here is case-sensitive and throws ArgumentException for an unknown name.
            // It also accepts a numeric string, which becomes that value even if no member has it.
            return (EnumGZHPermission)Enum.Parse(t, name);
        }
        /// <summary>
        /// 获取小程序的权限项目
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static EnumXCXPermission GetXCXTarget(string name)
        {
            Type t = typeof(EnumXCXPermission);
            return (EnumXCXPermission)Enum.Parse(t, name);
        }
        /// <summary>
        /// 获取权限项目
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static EnumOperatorPermission GetTarget(string name)
        {
            Type t = typeof(EnumOperatorPermission);
            return (EnumOperatorPermission)Enum.Parse(t, name);
        }
        /// <summary>
        /// 获取权限项目
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static EnumOperatorPermission GetTarget(long value)
        {
            // A plain cast, so any long is accepted, including values that match no member or that
            // combine several.
            return (EnumOperatorPermission)value;
        }

        /// <summary>
        /// 移除权限
        /// </summary>
        /// <param name="value"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static long RemovePermission(long value, EnumOperatorPermission permission)
        {
            // Clears the permission's bits and keeps the rest. Example: value 7 with permission 2
            // gives 7 & ~2 = 5. Removing a flag that is not set returns the value unchanged.
            return value & (~(long)permission);
        }
        /// <summary>
        /// 移除权限
        /// </summary>
        /// <param name="value"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static long RemovePermission(long value, long permission)
        {
            // Several flags can be cleared at once by passing their OR; for example, 7 with 6
            // gives 1.
            return value & (~permission);
        }
        /// <summary>
        /// 添加一项权限
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static long AddPermission(long value, EnumOperatorPermission permission)
        {
            // OR sets the bits without touching others, so adding a flag already present returns
            // the same value. The long is passed by value, so the caller must keep the returned
            // result.
            value = value | (long)permission;
            return value;
        }
        /// <summary>
        /// 添加公众号权限
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static long AddGZHPermission(long value, EnumGZHPermission permission)
        {
            value = value | (long)permission;
            return value;
        }
        /// <summary>
        /// 添加小程序权限
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static long AddXCXPermission(long value, EnumXCXPermission permission)
        {
            value = value | (long)permission;
            return value;
        }
        /// <summary>
        /// 添加一项权限
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static long AddPermission(long value, long permission)
        {
            // Raw-mask version, so several flags can be added in one call by passing their OR.
            value = value | permission;
            return value;
        }

        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="value"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static bool CheckPermission(long value, EnumOperatorPermission permission)
        {
            // True when any bit of permission is set in value, not only when all of them are. With
            // value 5, permission 4 gives 4 > 0, true; permission 2 gives 0, false. A zero
            // permission always tests false.
            return (value & (long)permission) > 0;
        }
        /// <summary>
        /// 检查公众号权限
        /// </summary>
        /// <param name="value"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static bool CheckGZHPermission(long value, EnumGZHPermission permission)
        {
            // Same any-bit test for GZH permissions; GetGZHPermission uses it to skip values
            // already present.
            return (value & (long)permission) > 0;
        }
        /// <summary>
        /// 检查小程序权限
        /// </summary>
        /// <param name="value"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static bool CheckXCXPermission(long value, EnumXCXPermission permission)
        {
            // Same any-bit test for XCX permissions; GetXCXPermission uses it to skip values
            // already present.
            return (value & (long)permission) > 0;
        }
        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="value"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static bool CheckPermission(EnumOperatorPermission value, EnumOperatorPermission permission)
        {
            // Enum-typed overload with the same any-bit rule, for callers that hold the mask
            // already as an operator permission.
            return ((long)value & (long)permission) > 0;
        }
        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="value"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static bool CheckAccountPermission(EnumAccountPermission value, EnumAccountPermission permission)
        {
            // Account permission version with the same any-bit rule.
            return ((long)value & (long)permission) > 0;
        }
        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="value"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static bool CheckAccountPermission(long value, EnumAccountPermission permission)
        {
            // Account permission check against a raw long mask; a zero mask always tests false.
            return (value & (long)permission) > 0;
        }
    }
}

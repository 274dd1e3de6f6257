using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Xml.Linq;

namespace WCClient.Properties
{
    /// <summary>
    /// 配置文件提供者：Settings 的各项保存在程序目录下的 WCClient.settings.xml 中
    /// (&lt;settings&gt;&lt;setting name="..."&gt;值&lt;/setting&gt;&lt;/settings&gt;)，文件中没有的项取默认值
    /// </summary>
    internal class SettingsFileProvider : SettingsProvider
    {
        private static readonly object lockObj = new object();

        /// <summary>
        /// 配置文件路径，默认在程序目录下
        /// </summary>
        public static string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WCClient.settings.xml");

        public override string ApplicationName
        {
            get { return "WCClient"; }
            set { }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(string.IsNullOrEmpty(name) ? "SettingsFileProvider" : name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var values = new SettingsPropertyValueCollection();
            XElement root = Load();
            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property);
                XElement item = Find(root, property.Name);
                if (item != null)
                {
                    value.SerializedValue = item.Value;
                }
                value.IsDirty = false;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            lock (lockObj)
            {
                XElement root = Load();
                foreach (SettingsPropertyValue value in collection)
                {
                    string text = value.SerializedValue == null ? string.Empty : value.SerializedValue.ToString();
                    XElement item = Find(root, value.Name);
                    if (item == null)
                    {
                        root.Add(new XElement("setting", new XAttribute("name", value.Name), text));
                    }
                    else
                    {
                        item.Value = text;
                    }
                }
                string dir = Path.GetDirectoryName(FilePath);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                new XDocument(root).Save(FilePath);
            }
        }

        private static XElement Load()
        {
            lock (lockObj)
            {
                try
                {
                    if (File.Exists(FilePath))
                    {
                        return XDocument.Load(FilePath).Root;
                    }
                }
                catch (Exception ex)
                {
                    WCClient.Code.Common.LogHelper.Log("读取配置文件失败:" + ex.ToString());
                }
                return new XElement("settings");
            }
        }

        private static XElement Find(XElement root, string name)
        {
            foreach (XElement item in root.Elements("setting"))
            {
                if (string.Compare((string)item.Attribute("name"), name) == 0)
                {
                    return item;
                }
            }
            return null;
        }
    }
}

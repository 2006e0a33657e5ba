/*
 * Defines RegisterInformationV2, a UserInfo that also carries per-product level and validity maps,
 * and converts it to and from a fixed XML layout. The XML has product elements under <products>
 * and the serial and user fields under <ukey>. Binary register data goes through
 * RegisterInformationParser, whose BinaryFormatter uses RegisterInformationBinder. The binder
 * accepts only UserInfo-derived types and a fixed set of string dictionary types. Parse failures
 * surface as exceptions to GxLicence, which catches none of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;

namespace Zalriza.License
{

    internal class RegisterInformation
    {
    }

    [Serializable]
    public class RegisterInformationV2 : UserInfo
    {
        /// <summary>
        /// 产品功能水平
        /// </summary>
        public Dictionary<String, String> LevelOfProductDic
        {
            get;
            set;
        }
        /// <summary>
        /// 产品功能水平
        /// </summary>
        public String LevelOfProducts
        {
            // Joins entries as lowercased key, "||", and value, separated by commas. For example,
            // {"PDF":"标准版","Word":"x"} gives "pdf||标准版,word||x", and an empty map gives "". A null
            // map makes the foreach throw.
            get
            {
                String products = "";
                foreach (KeyValuePair<string, string> item in LevelOfProductDic)
                {
                    products += "," + item.Key.ToLower() +"||" + item.Value;
                }
                return products.Trim(',');
            }
        }

        /// <summary>
        /// 产品有效期
        /// </summary>
        public Dictionary<String, String> ValidOfProductDic
        {
            get;
            set;
        }
        /// <summary>
        /// 产品有效期
        /// </summary>
        public String ValidOfProducts
        {
            // Uses the same layout as LevelOfProducts. Values read by FromXml already hold
            // "start||end", so an entry becomes "pdf||start||end", with three parts when split on
            // "||".
            get
            {
                String products = "";
                foreach (KeyValuePair<string, string> item in ValidOfProductDic)
                {
                    products += "," + item.Key.ToLower() + "||" + item.Value;
                }
                return products.Trim(',');
            }
        }
        /// <summary>
        /// 系统预留的属性
        /// </summary>
        public Dictionary<String, String> Properties
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义信息，可以为空
        /// </summary>
        public Object Extension
        {
            get;
            set;
        }

        /// <summary>
        /// Writes one element per level entry, using the product key as both the tag name and the
        /// name attribute. Validity is looked up under the same key, so keys present only in
        /// ValidOfProductDic are not written.
        /// </summary>
        public static String ToXml(RegisterInformationV2 regInfo)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("<ZySignature>");
            {
                sb.Append("<products>");
                foreach (var p in regInfo.LevelOfProductDic)
                {
                    String validS = "";
                    String validE = "";
                    String valids = "";
                    if (regInfo.ValidOfProductDic.TryGetValue(p.Key, out valids))
                    {
                        // Exactly two non-empty parts are required. "s||e" yields "s" and "e",
                        // while "s||" yields one part and leaves both attributes empty.
                        var values = valids.Split(new String[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                        if (values != null && values.Length == 2)
                        {
                            validS = values[0];
                            validE = values[1];
                        }
                    }
                    sb.Append("<" + p.Key + " name=\"" + p.Key + "\" level=\"" + p.Value + "\" validStart=\"" + validS + "\" validEnd=\"" + validE + "\" />");
                }
                sb.Append("</products>");
            }
            //产品列表以上
            sb.Append("<ukey>");
            {
                sb.Append("<serialNumber>");
                // The serial bytes are decoded as UTF-8; FromXml re-encodes them the same way, so
                // the bytes survive a round trip.
                sb.Append(System.Text.Encoding.UTF8.GetString(regInfo.SerialID));
                sb.Append("</serialNumber>");
                sb.Append("<user>");
                sb.Append("<id>");
                sb.Append(regInfo.UserID);
                sb.Append("</id>");
                sb.Append("<name>");
                sb.Append(regInfo.UserName);
                sb.Append("</name>");
                sb.Append("<company>");
                sb.Append(regInfo.Company);
                sb.Append("</company>");
                sb.Append("<position>");
                sb.Append(regInfo.Position);
                sb.Append("</position>");
                sb.Append("<direction>");
                sb.Append(regInfo.Direction);
                sb.Append("</direction>");
                sb.Append("<extra>");
                sb.Append(regInfo.ExtraInfo);
                sb.Append("</extra>");
                sb.Append("</user>");
            }
            sb.Append("</ukey>");
            sb.Append("</ZySignature>");
            return sb.ToString();
        }

        public static RegisterInformationV2 FromXml(String xml)
        {
            var doc = new System.Xml.XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
            // document.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            //products
            var productsEnumerator = doc.GetElementsByTagName("products").GetEnumerator();
            if (productsEnumerator == null) { throw new Exception("注册信息文件非法"); }
            productsEnumerator.MoveNext();
            var products = productsEnumerator.Current as System.Xml.XmlElement;
            var dic = new Dictionary<String, String>();
            var dic2 = new Dictionary<String, String>();

            // Only the first <products> element is read. If there is none, both maps stay empty
            // and the licence grants no products.
            if (products != null)
            {
                // Each child's name attribute keys both maps, and validity is stored as
                // "validStart||validEnd" to mirror ToXml. A repeated name makes Add throw, and a
                // non-element child such as a comment fails the cast.
                foreach (XmlElement item in products.ChildNodes)
                {
                    dic.Add(item.GetAttribute("name"), item.GetAttribute("level"));
                    dic2.Add(item.GetAttribute("name"), item.GetAttribute("validStart") + "||" + item.GetAttribute("validEnd"));
                }
            }
            //ukey
            var ukeyEnumerator = doc.GetElementsByTagName("ukey").GetEnumerator();
            if (ukeyEnumerator == null) { throw new Exception("注册信息文件非法"); }
            ukeyEnumerator.MoveNext();
            var ukey = ukeyEnumerator.Current as XmlElement;
            // ReadText searches all descendants of the first <ukey>, not only its direct children.
            var serialNumber = ReadText(ukey, "serialNumber");

            //user
            var userEnumerator = doc.GetElementsByTagName("user").GetEnumerator();
            if (userEnumerator == null) { throw new Exception("注册信息文件非法"); }
            userEnumerator.MoveNext();
            // The first <user> anywhere in the document is used, even one outside <ukey>.
            var userElement = userEnumerator.Current as XmlElement;

            return new RegisterInformationV2()
            {
                UserID = ReadText(userElement, "id"),
                UserName = ReadText(userElement, "name"),
                Company = ReadText(userElement, "company"),
                Position = ReadText(userElement, "position"),
                Direction = ReadText(userElement, "direction"),
                ExtraInfo = ReadText(userElement, "extra"),
                SerialID = System.Text.Encoding.UTF8.GetBytes(serialNumber),
                LevelOfProductDic = dic,
                ValidOfProductDic = dic2,
            };
        }

        /// <summary>
        /// Returns the inner text of the first descendant with this tag, or "" for an empty
        /// element. If no such element exists it throws an Exception naming the tag, and a null
        /// node throws before the search.
        /// </summary>
        public static String ReadText(XmlElement node, string name)
        {
            var enumerator = node.GetElementsByTagName(name).GetEnumerator();
            if (enumerator != null)
            {
                enumerator.MoveNext();
                var element = enumerator.Current as XmlElement;
                if (element != null)
                {
                    return element.InnerText;
                }
            }
            throw new Exception(String.Format("读取'{0}'失败", name));

        }
    }

    internal class RegisterInformationBinder : SerializationBinder
    {
        /// <summary>
        /// These are the exact types a serialized Dictionary&lt;String,String&gt; refers to: the
        /// map, its pair entries and array, and the default string comparer type.
        /// </summary>
        private static readonly Type[] CollectionTypes =
        {
            typeof(Dictionary<String, String>),
            typeof(KeyValuePair<String, String>),
            typeof(KeyValuePair<String, String>[]),
            EqualityComparer<String>.Default.GetType()
        };

        /// <summary>
        /// assemblyName is ignored. A name containing "UserInfo" is looked up in UserInfo's
        /// assembly, and any other name in this assembly. A resolved type is accepted only if it is
        /// assignable to UserInfo; otherwise the name must equal one of CollectionTypes' full
        /// names.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            try
            {
                var type = typeName.Contains("UserInfo")
                           ? typeof(UserInfo).Assembly.GetType(typeName)
                           : typeof(RegisterInformationV2).Assembly.GetType(typeName);
                if (type != null && typeof(UserInfo).IsAssignableFrom(type))
                {
                    return type;
                }
                foreach (var collectionType in CollectionTypes)
                {
                    if (collectionType.FullName == typeName)
                    {
                        return collectionType;
                    }
                }
                throw new SerializationException(String.Format("注册信息中的类型[{0}]不支持", typeName));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                throw;
            }
        }
    }

    public class RegisterInformationParseException : Exception
    {
        public RegisterInformationParseException(string message, Exception ex = null)
            : base(message, ex)
        {

        }
    }

    public static class RegisterInformationParser
    {
        /// <summary>
        /// The deserialized root is cast with "as", so a root that is not a UserInfo comes back as
        /// null. GxLicence then fails when it copies the owner fields.
        /// </summary>
        public static UserInfo Parse(byte[] bytes)
        {
            var bf = new BinaryFormatter();
            bf.Binder = new RegisterInformationBinder();
            using (var stream = new MemoryStream(bytes))
            {
                return bf.Deserialize(stream) as UserInfo;
            }
        }
    }
}

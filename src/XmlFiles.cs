/*
 * Wraps XmlDocument so that constructing it loads the file and records its path. Its XPath helpers
 * each work on the first node that SelectSingleNode matches.
 */
using System.Xml;

namespace Bit.Common.Win.AutoUpdater
{
    public class XmlFiles : XmlDocument
    {
        private string _xmlFileName;

        public string XmlFileName
        {
            get
            {
                return _xmlFileName;
            }
            set
            {
                _xmlFileName = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public XmlFiles(string xmlFile)
        {
            XmlFileName = xmlFile;
            // Load throws on a missing or malformed file, so construction fails with it.
            Load(xmlFile);
        }

        /// <summary>
        /// 查找指定路径的节点
        /// </summary>
        /// <param name="xPath">路径</param>
        public XmlNode FindNode(string xPath)
        {
            return SelectSingleNode(xPath);
        }

        /// <summary>
        /// 获得指定路径的节点的值
        /// </summary>
        /// <param name="xPath">路径</param>
        public string GetNodeValue(string xPath)
        {
            // When nothing matches, SelectSingleNode returns null and this throws, while FindNode
            // returns null instead.
            return SelectSingleNode(xPath).InnerText;
        }

        /// <summary>
        /// 获得具有公共父节点的节点集合
        /// </summary>
        /// <param name="xPath">路径</param>
        public XmlNodeList GetNodeList(string xPath)
        {
            return SelectSingleNode(xPath).ChildNodes;
        }
    }
}

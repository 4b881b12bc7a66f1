using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace Mimera.Htpd.XSerializer
{
    /// <summary>
    /// Utility class for XSerializer Reader with Dispose(). 
    /// It reads a XML file and gives the utilities for seeking a desired node and parsing attributes.
    /// </summary>
    public class XSerializeReader : IDisposable
    {
        /// <summary>
        /// Loads the whole file into memory when constructed. After this constructor returns, no
        /// file handle stays open.
        /// </summary>
        public XSerializeReader(string filePath)
        {
            XmlReaderSettings xmlSetting = new XmlReaderSettings();
            xmlSetting.IgnoreComments = true;
            xmlSetting.IgnoreWhitespace = true;
            // Ignoring whitespace and comments keeps them out of the node tree. As a result,
            // HasChildNodes and InnerText reflect only elements and text.
            xmlSetting.CloseInput = true;

            xmlDoc = new XmlDocument();

            using (XmlReader reader = XmlReader.Create(filePath, xmlSetting))
            {
                // The using block closes the file. Dispose therefore only drops the in-memory
                // document.
                xmlDoc.Load(reader);
            }

            // keeps track of previously queried nodes
            previousNodes = new Stack<XmlNode>();
        }

        public XmlNode CurrentNode
        {
            get
            {
                // The first read falls back to the document element and stores it.
                // SetCurrentNode(string) then finds a non-null node and stacks the root.
                if (currentNode == null)
                    currentNode = xmlDoc.DocumentElement;

                return currentNode;
            }
        }

        /// <summary>
        /// Set the current node in the xml file if the node is found. The previous node is stacked.
        /// The node is being found only direct under the current node. The node search will be case sensitive.
        /// </summary>
        /// <param name="name">element node</param>
        /// <returns>true if the current node is found otherwise false.</returns>
        public virtual bool SetCurrentNode(string name)
        {
            // The name is evaluated as an XPath expression relative to the current node. A plain
            // name matches only direct children and takes the first in document order. An invalid
            // expression throws XPathException.
            XmlNode currNode = CurrentNode.SelectSingleNode(name);

            // On failure, neither the current node nor the stack changes. A caller must not follow
            // a false result with SetPreviousNode, or it leaves the parent it is still in.
            if (currNode != null)
            {
                // stack the previous node
                if (currentNode != null)
                    previousNodes.Push(currentNode);

                currentNode = currNode;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Set the current node in the xml file. The previous node is stacked.
        /// </summary>
        /// <param name="node">a node</param>
        public virtual void SetCurrentNode(XmlNode node)
        {
            // stack the previous node
            if (currentNode != null)
                previousNodes.Push(currentNode);

            currentNode = node;
        }

        /// <summary>
        /// Set the previous node in the xml file. The last previous node is popped.
        /// </summary>
        public virtual void SetPreviousNode()
        {
            // Popping an empty stack is a no-op, so extra back steps stay at the outermost node
            // reached.
            if (previousNodes.Count == 0)
                return;

            currentNode = previousNodes.Pop();
        }

        /// <summary>
        /// Set the previous node the xml file. The last previous nodes are popped determined by steps.
        /// </summary>
        /// <param name="steps"></param>
        public virtual void SetPreviousNode(int steps)
        {
            // go back in hierarchy by steps
            for (int i = 0; i < steps; i++)
            {
                // Steps of zero or less do nothing. More steps than stacked nodes stop at the
                // bottom of the stack.
                SetPreviousNode();
            }
        }

        /// <summary>
        /// Determines whether the current node has a child node with specified tag name.
        /// </summary>
        /// <param name="name">name of a child node</param>
        /// <returns>true if such a child node exists otherwise false</returns>
        public bool HaveChild(string name)
        {
            if (!CurrentNode.HasChildNodes)
                return false;

            // Same XPath lookup as SetCurrentNode(string), without moving.
            if (CurrentNode.SelectSingleNode(name) == null)
                return false;

            return true;
        }

        /// <summary>
        /// Read the attribute value as a string of the actual node.
        /// </summary>
        /// <param name="attribute">name of the attribute</param>
        /// <returns>value of the attribute</returns>
        public virtual string ReadAttributeString(string attribute)
        {
            // The current node must be an element, because Attributes is null for other node
            // types. A missing attribute and an empty one both yield "".
            XmlAttribute attr = (XmlAttribute)CurrentNode.Attributes.GetNamedItem(attribute);
            if (attr != null)
                return attr.Value;
            else
                return "";
        }

        /// <summary>
        /// Read the attribute value as an instance of the actual node.
        /// </summary>
        /// <param name="attribute">name of the attribute</param>
        /// <param name="typeOfEnum">enum type</param>
        /// <param name="ignoreCase">ignore the cases of instance's name</param>
        /// <returns></returns>
        public virtual object ReadAttributeEnum(string attribute, Type typeOfEnum, bool ignoreCase)
        {
            string enumName = ReadAttributeString(attribute);
            // A missing or empty attribute gives null rather than an exception. Enum.Parse also
            // accepts numeric text and comma-separated flag names, and throws ArgumentException
            // for unknown names.
            if (!String.IsNullOrEmpty(enumName))
                return Enum.Parse(typeOfEnum, enumName, ignoreCase);
            return null;
        }

        public virtual object ReadAttributeEnum(string attribute, Type typeOfEnum)
        {
            // Names match case-insensitively by default.
            return ReadAttributeEnum(attribute, typeOfEnum, true);
        }

        /// <summary>
        /// Read the attribute value as an integer of the actual node.
        /// Enum can be also extracted from integer.
        /// </summary>
        /// <param name="attribute">name of the attribute</param>
        /// <returns>value of the attribute</returns>
        public virtual int ReadAttributeInt32(string attribute)
        {
            XmlAttribute attr = (XmlAttribute)CurrentNode.Attributes.GetNamedItem(attribute);
            // A missing attribute reads as 0, the same as an explicit "0". Non-integer text throws
            // FormatException, and values outside Int32 throw OverflowException.
            if (attr != null)
                return int.Parse(attr.Value, CultureInfo.InvariantCulture);
            else
                return 0;
        }

        /// <summary>
        /// Read the attribute value as a single of the actual node.
        /// </summary>
        /// <param name="attribute">name of the attribute</param>
        /// <returns>value of the attribute</returns>
        public virtual float ReadAttributeSingle(string attribute)
        {
            XmlAttribute attr = (XmlAttribute)CurrentNode.Attributes.GetNamedItem(attribute);
            // The invariant culture makes "." the decimal separator on every machine locale, so
            // "2.5" gives 2.5f.
            if (attr != null)
                return float.Parse(attr.Value, CultureInfo.InvariantCulture);
            else
                return 0;
        }

        /// <summary>
        /// Read the attribute value as an dobule of the actual node.
        /// </summary>
        /// <param name="attribute">name of the attribute</param>
        /// <returns>value of the attribute</returns>
        public virtual double ReadAttributeDouble(string attribute)
        {
            XmlAttribute attr = (XmlAttribute)CurrentNode.Attributes.GetNamedItem(attribute);
            if (attr != null)
                return double.Parse(attr.Value, CultureInfo.InvariantCulture);
            else
                return 0;
        }

        /// <summary>
        /// Read the attribute value as a boolean of the actual node.
        /// </summary>
        /// <param name="attribute">name of the attribute</param>
        /// <returns>value of the attribute</returns>
        public virtual bool ReadAttributeBoolean(string attribute)
        {
            XmlAttribute attr = (XmlAttribute)CurrentNode.Attributes.GetNamedItem(attribute);
            // There is no default here, so the attribute must be present. bool.Parse accepts
            // "true"/"false" in any case; "1" or "yes" throws FormatException.
            return bool.Parse(attr.Value);
        }

        /// <summary>
        /// Read the element text as a string of the actual node.
        /// </summary>
        /// <returns>value of the text</returns>
        public virtual string ReadElementString()
        {
            // InnerText concatenates the text of all descendants, not only direct text children.
            return CurrentNode.InnerText;
        }

        /// <summary>
        /// Read the element text as an integer of the actual node.
        /// </summary>
        /// <returns>value of the text</returns>
        public virtual int ReadElementInt32()
        {
            // An empty element gives "", which throws FormatException instead of returning 0.
            return Convert.ToInt32(CurrentNode.InnerText, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Read the element text as a single of the actual node.
        /// </summary>
        /// <returns>value of the text</returns>
        public virtual float ReadElementSingle()
        {
            return Convert.ToSingle(CurrentNode.InnerText, CultureInfo.InvariantCulture);
        }

        #region IDisposable

        /// <summary>
        /// Close the Xml reader. (IDispose)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Repeated Dispose calls are no-ops.
            if (disposed)
                return;

            if (disposing)
            {
                // release managed resources
                xmlDoc = null;
            }

            disposed = true;
        }

        #endregion IDisposable

        #region private members

        private XmlDocument xmlDoc;
        private readonly Stack<XmlNode> previousNodes;
        private XmlNode currentNode;
        private bool disposed = false;

        #endregion private member

    }
}

using System;
using System.Collections.Generic;
using System.Xml;

namespace Mimera.Htpd.XSerializer
{
    /// <summary>
    /// Utility class for XSerializer Writer with IDisposable.
    /// Tt creates and writes an XML file.
    /// </summary>
    public class XSerializeWriter : IDisposable
    {
        public XSerializeWriter()
        {
            xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            // The declaration becomes the document's first child. The empty standalone argument
            // leaves the standalone attribute out.
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8",string.Empty);
            xmlDoc.AppendChild(xmldecl);
        }

        /// <summary>
        /// Gets the xml file being created.
        /// </summary>
        public XmlDocument Document
        {
            get
            {
                return xmlDoc;
            }
        }

        /// <summary>
        /// Gets or sets the current element node.
        /// </summary>
        public XmlNode CurrentNode
        {
            get
            {
                return currentNode;
            }
            // Every assignment after the first stacks the old node, so each descent needs a
            // matching SetPreviousNode. The very first assignment, from null, stacks nothing.
            set
            {
                // stack previous node
                if (currentNode != null)
                    previousNodes.Push(currentNode);

                currentNode = value;
            }
        }

        /// <summary>
        /// Append a node of XmlDocument to the xml file.
        /// </summary>
        /// <param name="node"></param>
        public virtual void ImportNode(XmlNode node)
        {
            ImportNode(node, true);
        }

        /// <summary>
        /// Import a node of XmlDocument to the xml file.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="append">append to the current node if true otherwise no effect</param>
        public virtual void ImportNode(XmlNode node, bool append)
        {
            XmlNode nodeNew;
            // Nodes from another XmlDocument cannot be appended directly, so a deep copy owned by
            // this document is made. With append false, the copy is discarded.
            nodeNew = xmlDoc.ImportNode(node, true);

            if (!append)
                return;

            // put the imported node into the current element
            if (currentNode == null)
                xmlDoc.AppendChild(nodeNew);
            else
                currentNode.AppendChild(nodeNew);
        }

        /// <summary>
        /// Set the current node to the previous node in the xml file and the last previous node is popped.
        /// </summary>
        public virtual void SetPreviousNode()
        {
            if (previousNodes.Count == 0)
                return;

            currentNode = previousNodes.Pop();
        }

        /// <summary>
        /// Create an attribute for the current element node.
        /// </summary>
        /// <param name="name">the name of the attribute</param>
        /// <returns>an attribute whose name is specified</returns>
        public virtual XmlAttribute CreateAttribute(string name)
        {
            return CreateAttribute(name, true);
        }

        /// <summary>
        /// Create an attribute for the current element node.
        /// </summary>
        /// <param name="name">the name of the attribute</param>
        /// <param name="append">append the attribute to the current element node if true otherwise no effect</param>
        /// <returns>an attribute whose name is specified</returns>
        public virtual XmlAttribute CreateAttribute(string name, bool append)
        {
            // The attribute starts with an empty value, which the caller sets afterwards.
            // Appending a name that already exists replaces the earlier attribute.
            XmlAttribute attr = xmlDoc.CreateAttribute(name);

            // This needs a current element; before CreateRootElement, CurrentNode is null.
            if (append)
                CurrentNode.Attributes.Append(attr);

            return attr;
        }

        /// <summary>
        /// Create an element node. The current node is not changed.
        /// </summary>
        /// <param name="name">name of element</param>
        /// <returns>an element node whose name is specified, specified name must not be empty string</returns>
        public virtual XmlNode CreateElement(string name)
        {
            return CreateElement(name, true);
        }

        /// <summary>
        /// Create an element node. The current node is not changed.
        /// </summary>
        /// <param name="name">name of element</param>
        /// <param name="append">append the element node to the current element if true otherwise no effect</param>
        /// <returns>an element node whose name is specified, specified name must not be empty string</returns>
        public virtual XmlNode CreateElement(string name, bool append)
        {
            // An empty name throws ArgumentException. Appending requires a current node, so call
            // CreateRootElement first.
            XmlNode node = xmlDoc.CreateElement(name);

            if (append)
                currentNode.AppendChild(node);

            return node;
        }

        /// <summary>
        /// Save the XML document to the specified path.
        /// </summary>
        /// <param name="path">location of the XML document</param>
        public virtual void Save(string path)
        {
            // Default writer settings apply, so an existing file at the path is overwritten.
            using (XmlWriter writer = XmlWriter.Create(path))
            {
                xmlDoc.Save(writer);
            }
        }

        /// <summary>
        /// Set root element. It creates an element as a child of the Document and 
        /// sets it as the current node.
        /// </summary>
        /// <param name="name">root element name</param>
        public virtual void CreateRootElement(string name)
        {
            try
            {
                // The first root goes directly under the document and is not stacked. A second
                // root makes AppendChild throw InvalidOperationException, which leads to the
                // fallback below.
                XmlNode root = xmlDoc.CreateElement(name);
                xmlDoc.AppendChild(root);
                this.currentNode = root;
            }
            catch (InvalidOperationException)
            {
                // The fallback nests the element under the current node and enters it through the
                // stacking setter.
                XmlNode root = this.CreateElement(name);
                this.CurrentNode = root;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Close this object
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // free managed resources
                currentNode = null;
                // After Dispose every field is null, so the object cannot be used again.
                previousNodes = null;
                xmlDoc = null;
            }
            disposed = true;
        }

        #endregion

        #region private members
        private XmlNode currentNode;
        private XmlDocument xmlDoc;
        private bool disposed = false;
        private Stack<XmlNode> previousNodes = new Stack<XmlNode>();
        #endregion
    }
}

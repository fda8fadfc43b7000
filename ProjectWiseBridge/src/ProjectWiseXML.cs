/*
 * Builds an XML document in memory around one root element, lets callers add child elements and
 * attributes, and writes the document to disk. Every root assignment clears the document and
 * re-adds the root after a standalone XML 1.0 declaration. AddNode and AddAttribute fall back to
 * the root when given no parent, and a parentless AddNode call with no root yet makes the new node
 * the root.
 */
using System;
using System.IO;
using System.Xml;

namespace ProjectWiseBridge
{
	public class ProjectWiseXML
	{
		private ProjectWise _oLORRATIX;

		private XmlDocument _xmldocXmlDocument;

		private XmlElement _xmlRoot;

		public XmlElement Root
		{
			get
			{
				return _xmlRoot;
			}
			set
			{
				// Replacing the root removes every existing child, the old declaration included,
				// so the declaration is recreated and placed before the new root.
				if (_xmlRoot != null)
				{
					_xmldocXmlDocument.RemoveAll();
				}
				XmlDeclaration newChild = _xmldocXmlDocument.CreateXmlDeclaration("1.0", string.Empty, "yes");
				_xmlRoot = value;
				_xmldocXmlDocument.AppendChild(_xmlRoot);
				_xmldocXmlDocument.InsertBefore(newChild, _xmlRoot);
			}
		}

		public XmlDocument Document => _xmldocXmlDocument;

		public ProjectWiseXML()
		{
			_xmldocXmlDocument = new XmlDocument();
		}

		public ProjectWiseXML(ProjectWise oLORRATIX, string sRootNodeName)
		{
			_oLORRATIX = oLORRATIX;
			_xmldocXmlDocument = new XmlDocument();
			XmlDeclaration newChild = _xmldocXmlDocument.CreateXmlDeclaration("1.0", string.Empty, "yes");
			_xmlRoot = _xmldocXmlDocument.CreateElement(sRootNodeName);
			_xmldocXmlDocument.AppendChild(_xmlRoot);
			_xmldocXmlDocument.InsertBefore(newChild, _xmlRoot);
		}

		public long AddAttribute(XmlNode xmlnodeParentNode, string sAttributeName, string sAttributeValue)
		{
			long result = 0L;
			string text = sAttributeValue;
			try
			{
				XmlAttribute xmlAttribute = null;
				// Empty values, the ProjectWise undefined markers and the empty Guid text are all
				// written as empty attribute values.
				if (string.IsNullOrEmpty(text) || text == ProjectWise.UndefinedString || text == ProjectWise.UndefinedNumeric.ToString() || text == Guid.Empty.ToString())
				{
					text = string.Empty;
				}
				if (xmlnodeParentNode == null)
				{
					xmlnodeParentNode = _xmlRoot;
				}
				xmlAttribute = _xmldocXmlDocument.CreateAttribute(sAttributeName);
				xmlAttribute.Value = text;
				xmlnodeParentNode.Attributes.Append(xmlAttribute);
				// Returns 1 on success. Failures are rethrown to the caller rather than returned.
				result = 1L;
			}
			catch (Exception ex)
			{
				result = -1L;
				throw ex;
			}
			return result;
		}

		public XmlNode AddNode(XmlNode xmlnodeParentNode, string sNewNodeName)
		{
			XmlNode xmlNode = _xmldocXmlDocument.CreateNode(XmlNodeType.Element, string.Empty, sNewNodeName, string.Empty);
			if (xmlnodeParentNode == null)
			{
				if (Root == null)
				{
					Root = (XmlElement)xmlNode;
				}
				else
				{
					xmlnodeParentNode = Root;
					xmlnodeParentNode.AppendChild(xmlNode);
				}
			}
			else
			{
				xmlnodeParentNode.AppendChild(xmlNode);
			}
			return xmlNode;
		}

		public int Save(string sFileName)
		{
			int result = 1;
			// Makes up to ten attempts. A zero-length file is deleted and the save repeated, and
			// the loop stops at the first non-empty file.
			for (int i = 0; i < 10; i++)
			{
				_xmldocXmlDocument.Save(sFileName);
				if (new FileInfo(sFileName).Length > 0)
				{
					break;
				}
				File.Delete(sFileName);
			}
			if (new FileInfo(sFileName).Length == 0)
			{
				File.Delete(sFileName);
				result = 0;
			}
			return result;
		}
	}
}

// Stand-in for the NanoXML plugin, written over System.Xml.
using System.Collections.Generic;
using System.Xml;

/// <summary>An XML document parsed from a string; its root element is RootNode.</summary>
public class NanoXMLDocument
{
    private readonly NanoXMLNode _rootNode;

    public NanoXMLDocument(string xmlString)
    {
        var document = new XmlDocument();
        document.LoadXml(xmlString.TrimStart('\uFEFF'));
        if (document.DocumentElement != null)
            _rootNode = new NanoXMLNode(document.DocumentElement);
    }

    public NanoXMLNode RootNode
    {
        get { return _rootNode; }
    }
}

/// <summary>An element: its name, its child elements and its attributes, in document order.</summary>
public class NanoXMLNode
{
    private readonly string _name;
    private readonly List<NanoXMLNode> _subNodes = new List<NanoXMLNode>();
    private readonly List<NanoXMLAttribute> _attributes = new List<NanoXMLAttribute>();

    internal NanoXMLNode(XmlElement element)
    {
        _name = element.Name;
        foreach (XmlAttribute attribute in element.Attributes)
            _attributes.Add(new NanoXMLAttribute(attribute.Name, attribute.Value));
        foreach (XmlNode child in element.ChildNodes)
        {
            var childElement = child as XmlElement;
            if (childElement != null)
                _subNodes.Add(new NanoXMLNode(childElement));
        }
    }

    public string Name
    {
        get { return _name; }
    }

    public List<NanoXMLNode> SubNodes
    {
        get { return _subNodes; }
    }

    public List<NanoXMLAttribute> Attributes
    {
        get { return _attributes; }
    }

    /// <summary>The attribute with exactly this name, or null.</summary>
    public NanoXMLAttribute GetAttribute(string name)
    {
        foreach (var attribute in _attributes)
            if (attribute.Name == name)
                return attribute;
        return null;
    }
}

public class NanoXMLAttribute
{
    private readonly string _name;
    private readonly string _value;

    internal NanoXMLAttribute(string name, string value)
    {
        _name = name;
        _value = value;
    }

    public string Name
    {
        get { return _name; }
    }

    public string Value
    {
        get { return _value; }
    }
}

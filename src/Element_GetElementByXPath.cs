/*
 * Plain data classes for element data: a base with string fields named like DOM element properties
 * plus position and size as doubles, and two subclasses that extend it.
 */
namespace LRCJQ
{
    public class Element_GetElementByXPath
    {
        public string id { get; set; }
        public string text { get; set; }
        public string nodeValue { get; set; }
        public string localName { get; set; }
        public string tagName { get; set; }
        public string href { get; set; }
        public string src { get; set; }
        public string textContent { get; set; }
        public string innerHTML { get; set; }
        public string outerHTML { get; set; }
        public string innerText { get; set; }
        public string value { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double width { get; set; }
        public double height { get; set; }
        public string innerXML { get; set; }
        public string outerXML { get; set; }
    }

    /// <summary>
    /// Inherits every base field and adds two xpath strings.
    /// </summary>
    public class Element_ReadXPathJs : Element_GetElementByXPath
    {
        public string xpath { get; set; }
        public string smxpath { get; set; }

    }

    /// <summary>
    /// Stands alone rather than inheriting the base, so it carries only these four strings.
    /// </summary>
    public class Element_AutoCreateField
    {
        public string localName { get; set; }
        public string href { get; set; }
        public string src { get; set; }
        public string xpath { get; set; }

    }

    /// <summary>
    /// Adds a className string to the inherited fields.
    /// </summary>
    public class Element_WebLoadList: Element_GetElementByXPath
	{
        public string className { get; set; }

    }
}

/*
 * Checks Config.SoftDir and the cXml helpers against one in-memory XML document. It covers reading
 * child text and attributes with defaults and type conversion, editing by XPath and by child name,
 * quoting a string for XPath, and reading a saved file back as a DataSet.
 */
using System.Xml;
using LRCJQ;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void CXml_ReadsWritesAndConverts()
    {
        Assert.Equal(AppContext.BaseDirectory, Config.SoftDir);
        var doc = new XmlDocument();
        doc.LoadXml("<root><item id=\"7\" on=\"true\"><n>5</n><b>True</b><d>2024-03-05</d></item></root>");
        var item = (XmlElement)doc.SelectSingleNode("/root/item");
        cXml.AddNode(doc, item, "name", "甲");
        Assert.Equal("甲", cXml.GetInnerTextToString(item, "name"));
        Assert.Equal("无", cXml.GetInnerTextToString(item, "none", "无"));
        Assert.Equal(5, cXml.GetInnerTextToInt(item, "n"));
        Assert.Equal(9, cXml.GetInnerTextToInt(item, "name", 9));
        Assert.True(cXml.GetInnerTextToBool(item, "b"));
        Assert.Equal(new DateTime(2024, 3, 5), cXml.GetInnerTextToDateTime(item, "d", DateTime.MinValue));
        Assert.Equal(DateTime.MinValue, cXml.GetInnerTextToDateTime(item, "name", DateTime.MinValue));
        Assert.Equal("7", cXml.GetAttributeToString(item, "id"));
        Assert.Equal("x", cXml.GetAttributeToString(item, "none", "x"));
        Assert.Equal(7, cXml.GetAttributeToInt(item, "id"));
        Assert.True(cXml.GetAttributeToBool(item, "on"));
        cXml.EditNodeValue(doc, "/root/item/n", "6");
        cXml.EditChildNodeValue(item, "b", "False");
        Assert.Equal((6, false), (cXml.GetInnerTextToInt(item, "n"), cXml.GetInnerTextToBool(item, "b", true)));
        // A string holding both kinds of quote can't be a single XPath literal, so it is split
        // into concat() pieces: 'a', "'", 'b"' and a trailing ''.
        Assert.Equal("concat('a', \"'\", 'b\"','')", cXml.EncaseXpathString("a'b\""));

        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "d.xml");
        doc.Save(file);
        var ds = cXml.ConvertXMLToDataSet(file);
        // The DataSet names each table after an element, so item becomes table "item" with its
        // children as columns. n holds "6" from the earlier edit.
        Assert.Equal("6", ds.Tables["item"].Rows[0]["n"]);
    }
}

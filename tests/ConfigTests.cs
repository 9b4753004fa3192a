/*
 * Checks how config nodes turn XML into values: objects built by type name with typed properties,
 * the order in which a property's value sources win, text fallbacks, attribute defaults, and
 * element positions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;
using iPhoneUI;
using iPhoneUI.Shell;
using iPhoneUI.Widgets;
using Xunit;

public class ConfigTests
{
    public class Target
    {
        public string Text { get; set; }
        public bool Flag { get; set; }
        public byte Alpha { get; set; }
        public int Count { get; set; }
        public double Ratio { get; set; }
        public DateTime When { get; set; }
        public SnapStyle Snap { get; set; }
        public Color Colour { get; set; }
        public List<Target> Items { get; set; }
        public Target Child { get; set; }
        public int Position { get; set; }
    }

    /// <summary>
    /// Assembly-qualified name with + for the nested class, the form Type.GetType needs to find
    /// Target in the test assembly.
    /// </summary>
    const string TargetType = "ConfigTests+Target, iPhoneUI.Tests";

    static XmlNode Node(string xml)
    {
        var document = new XmlDocument();
        document.LoadXml(xml);
        return document.DocumentElement;
    }

    [Fact]
    public void ObjectsTakeTheirPropertiesFromTheXml()
    {
        var target = (Target)new ObjectConfig(Node(
            "<object Type='" + TargetType + "'>" +
            "<property Name='Text'>hello</property><property Name='Flag'>true</property>" +
            "<property Name='Alpha'>200</property><property Name='Count'>-3</property>" +
            "<property Name='Ratio'>1.5</property><property Name='When'>2026-12-13T10:30:00</property>" +
            "<property Name='Snap'>bottom</property><property Name='Colour'>red</property>" +
            "<property Name='Items'><list OfType='" + TargetType + "'>" +
            "<object Type='" + TargetType + "'><property Name='Text'>b</property></object>" +
            "<object Type='" + TargetType + "'><property Name='Text'>a</property></object></list></property>" +
            "<property Name='Child'><object Type='" + TargetType + "'><property Name='Count'>7</property></object></property>" +
            "<property Name='Position'><select>count(preceding-sibling::property)</select></property>" +
            "</object>")).CreateInstance();

        Assert.Equal("hello", target.Text);
        Assert.True(target.Flag);
        Assert.Equal(200, target.Alpha);
        Assert.Equal(-3, target.Count);
        Assert.Equal(1.5, target.Ratio);
        Assert.Equal(new DateTime(2026, 12, 13, 10, 30, 0), target.When);
        // The XML gives bottom in lower case, so enum names are expected to match without regard
        // to case.
        Assert.Equal(SnapStyle.Bottom, target.Snap);
        Assert.Equal(Color.Red, target.Colour);
        // Items keep document order, b before a.
        Assert.Equal(new[] { "b", "a" }, target.Items.ConvertAll(i => i.Text));
        Assert.Equal(7, target.Child.Count);
        // The select counts the ten property elements before Position, from Text through Child;
        // the XPath number comes back as a double and is converted to int.
        Assert.Equal(10, target.Position);
    }

    [Fact]
    public void PropertyValuesFollowSelectListObjectTextPrecedence()
    {
        // The property holds all four sources at once; each removal below shows the next one in
        // line taking over.
        XmlNode node = Node("<property Name='X'><select>2</select><list OfType='System.Int32' /><object Type='System.Text.StringBuilder' />5</property>");
        var property = new PropertyConfig(node);
        Assert.Equal(2, property.GetValue(typeof(int)));
        node.RemoveChild(node.SelectSingleNode("select"));
        Assert.IsType<List<int>>(property.GetValue(typeof(int)));
        node.RemoveChild(node.SelectSingleNode("list"));
        // The object is returned as created, a StringBuilder, even though int was asked for.
        Assert.IsType<StringBuilder>(property.GetValue(typeof(int)));
        node.RemoveChild(node.SelectSingleNode("object"));
        Assert.Equal(5, property.GetValue(typeof(int)));
    }

    [Fact]
    public void TextCoercionFallsBackToWhiteAndToTheRawString()
    {
        Assert.Equal(Color.White, new PropertyConfig(Node("<property>nosuchcolour</property>")).GetValue(typeof(Color)));
        // An empty property gives the empty string, not 0 or an exception.
        Assert.Equal("", new PropertyConfig(Node("<property />")).GetValue(typeof(int)));
        // Text asked for as a Point comes back as the raw string rather than a Point.
        Assert.Equal("text", new PropertyConfig(Node("<property>text</property>")).GetValue(typeof(Point)));
    }

    [Fact]
    public void MissingAndEmptyValuesGiveTheDefaultAndMalformedOnesThrow()
    {
        Assert.Equal(20000, new HostConfig(Node("<host />")).TimeOut);
        // An empty attribute counts as missing and also gives 20000.
        Assert.Equal(20000, new HostConfig(Node("<host TimeOut='' />")).TimeOut);
        Assert.Equal(5, new HostConfig(Node("<host TimeOut='5' />")).TimeOut);
        Assert.Throws<FormatException>(() => new HostConfig(Node("<host TimeOut='soon' />")).TimeOut);
    }

    [Fact]
    public void PositionCountsElementSiblingsOnly()
    {
        XmlNode root = Node("<a><b /><!-- c -->text<b /><b /></a>");
        // The last b has two element siblings before it; the comment and the text node are not
        // counted.
        Assert.Equal(2, root.LastChild.Position());
        // root is not in its own child list, which gives -1.
        Assert.Equal(-1, root.Position(root.ChildNodes));
    }
}

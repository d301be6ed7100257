/*
 * XmlSerializer mappings for a portrait document. An XmlPortraitDoc root has id and label
 * attributes and a list of category elements. Each category is keyed by a PortraitLayerEnum and
 * holds content elements whose attributes fill XmlPortraitContent. PortraitDataObject is a
 * separate runtime grouping that stores contents per layer, and then per string key, next to a
 * custom flag, label and id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class PortraitDataObject
{
    public bool IsCustom = false;
    /// <summary>
    /// Two-level lookup: the outer key is the layer, and the inner string key picks one content
    /// entry within that layer. Both levels start empty.
    /// </summary>
    public Dictionary<PortraitLayerEnum, Dictionary<string, XmlPortraitContent>> Images = new Dictionary<PortraitLayerEnum, Dictionary<string, XmlPortraitContent>>();
    public string Label = "";
    public string Id = "";
}

[XmlRootAttribute(ElementName = "content")]
public class XmlPortraitContent
{
    [XmlAttribute(AttributeName = "id")]
    public string Id { get; set; }
    [XmlAttribute(AttributeName = "face")]
    public string Face { get; set; }
    [XmlAttribute(AttributeName = "img")]
    public string Img { get; set; }
    [XmlAttribute(AttributeName = "label")]
    public string Label { get; set; }
    [XmlAttribute(AttributeName = "palette")]
    public int Palette { get; set; }
    /// <summary>
    /// XmlSerializer reads this as an XML boolean, which accepts only "true", "false", "1" or "0".
    /// </summary>
    [XmlAttribute(AttributeName = "oldAge")]
    public bool OldAge { get; set; }


    /// <summary>
    /// XmlIgnore keeps the sprite out of (de)serialization, so it stays null after loading until
    /// code assigns it.
    /// </summary>
    [XmlIgnore]
    public Sprite SpriteImage;
}
[XmlRootAttribute(ElementName = "category")]
public class XmlPortraitContentCategoryType
{
    [XmlAttribute(AttributeName = "id")]
    public PortraitLayerEnum Id { get; set; }
    [XmlElement(ElementName = "content")]
    public List<XmlPortraitContent> Content { get; set; }
}

[XmlRootAttribute(ElementName = "XmlPortraitDoc")]
public class XmlPortraitDoc
{
    [XmlAttribute(AttributeName = "id")]
    public string Id { get; set; }
    [XmlAttribute(AttributeName = "label")]
    public string Label { get; set; }
    [XmlElement(ElementName = "category")]
    public List<XmlPortraitContentCategoryType> Category { get; set; }
}

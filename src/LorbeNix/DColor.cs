/*
 * Holds fixed colours and colour maths for Unity code. The library has named opaque 8-bit colours,
 * a table that maps the DHTMLColor enum to float Colors, four hand-picked five-step palettes, and
 * conversions between RGB and HSV plus RGB-to-hex text. Preset lookups read the table and rebuild
 * the Color with the alpha the caller wants. HSVToRGB expects hue normalized to 0..1 and turns it
 * into degrees inside. RGBToHSV and GetHue both use one hue formula and return hue on that same
 * 0..1 scale. No state changes after type initialization, so calls may come in any order.
 */
using UnityEngine;
using System.Collections.Generic;
 
namespace LorbeNix
{
  /// <summary>
  /// Static holder of read-only data and pure functions. Nothing here keeps per-call state, so any
  /// member can be called on its own.
  /// </summary>
  public static class DColor
  {
    /// <summary>
    /// Channels are bytes 0..255 and alpha is always 255, so each field is an opaque colour. These
    /// are readonly struct fields, so a caller gets a copy and cannot change the stored value.
    /// </summary>
    public static readonly Color32 Red_Indianred = new Color32(205, 92, 92, 255);
    public static readonly Color32 Red_Lightcoral = new Color32(240, 128, 128, 255);
    public static readonly Color32 Red_Salmon = new Color32(250, 128, 114, 255);
    public static readonly Color32 Red_Darksalmon = new Color32(233, 150, 122, 255);
    public static readonly Color32 Red_Lightsalmon = new Color32(255, 160, 122, 255);
    public static readonly Color32 Red_Crimson = new Color32(220, 20, 60, 255);
    public static readonly Color32 Red_Red = new Color32(255, 0, 0, 255);
    public static readonly Color32 Red_Firebrick = new Color32(178, 34, 34, 255);
    public static readonly Color32 Red_Darkred = new Color32(139, 0, 0, 255);

    /// <summary>
    /// The groups only sort colours by the prefix in each name; the prefixes have no other effect
    /// in the code, and each group is just a list of separate fields.
    /// </summary>
    public static readonly Color32 Orange_Coral = new Color32(255, 127, 80, 255);
    public static readonly Color32 Orange_Tomato = new Color32(255, 99, 71, 255);
    public static readonly Color32 Orange_Orangered = new Color32(255, 69, 0, 255);
    public static readonly Color32 Orange_Gold = new Color32(255, 215, 0, 255);
    public static readonly Color32 Orange_Orange = new Color32(255, 165, 0, 255);
    public static readonly Color32 Orange_Darkorange = new Color32(255, 140, 0, 255);

    public static readonly Color32 Yellow_Lightyellow = new Color32(255, 255, 224, 255);
    public static readonly Color32 Yellow_Lemonchiffon = new Color32(255, 250, 205, 255);
    public static readonly Color32 Yellow_Lightgoldenrodyellow = new Color32(250, 250, 210, 255);
    public static readonly Color32 Yellow_Papayawhip = new Color32(255, 239, 213, 255);
    public static readonly Color32 Yellow_Moccasin = new Color32(255, 228, 181, 255);
    public static readonly Color32 Yellow_Peachpuff = new Color32(255, 218, 185, 255);
    public static readonly Color32 Yellow_Palegoldenrod = new Color32(238, 232, 170, 255);
    public static readonly Color32 Yellow_Khaki = new Color32(240, 230, 140, 255);
    public static readonly Color32 Yellow_Darkkhaki = new Color32(189, 183, 107, 255);
    public static readonly Color32 Yellow_Yellow = new Color32(255, 255, 0, 255);

    public static readonly Color32 Green_Lawngreen = new Color32(124, 252, 0, 255);
    public static readonly Color32 Green_Chartreuse = new Color32(127, 255, 0, 255);
    public static readonly Color32 Green_Limegreen = new Color32(50, 205, 50, 255);
    public static readonly Color32 Green_Lime = new Color32(0, 255, 0, 255);
    public static readonly Color32 Green_Forestgreen = new Color32(34, 139, 34, 255);
    public static readonly Color32 Green_Green = new Color32(0, 128, 0, 255);
    public static readonly Color32 Green_Darkgreen = new Color32(0, 100, 0, 255);
    public static readonly Color32 Green_Greenyellow = new Color32(173, 255, 47, 255);
    public static readonly Color32 Green_Yellowgreen = new Color32(154, 205, 50, 255);
    public static readonly Color32 Green_Springgreen = new Color32(0, 255, 127, 255);
    public static readonly Color32 Green_Mediumspringgreen = new Color32(0, 250, 154, 255);
    public static readonly Color32 Green_Lightgreen = new Color32(144, 238, 144, 255);
    public static readonly Color32 Green_Palegreen = new Color32(152, 251, 152, 255);
    public static readonly Color32 Green_Darkseagreen = new Color32(143, 188, 143, 255);
    public static readonly Color32 Green_Mediumseagreen = new Color32(60, 179, 113, 255);
    public static readonly Color32 Green_Seagreen = new Color32(46, 139, 87, 255);
    public static readonly Color32 Green_Olive = new Color32(128, 128, 0, 255);
    public static readonly Color32 Green_Darkolivegreen = new Color32(85, 107, 47, 255);
    public static readonly Color32 Green_Olivedrab = new Color32(107, 142, 35, 255);

    public static readonly Color32 Cyan_Lightcyan = new Color32(224, 255, 255, 255);
    public static readonly Color32 Cyan_Cyan = new Color32(0, 255, 255, 255);
    public static readonly Color32 Cyan_Aquamarine = new Color32(127, 255, 212, 255);
    public static readonly Color32 Cyan_Mediumaquamarine = new Color32(102, 205, 170, 255);
    public static readonly Color32 Cyan_Paleturquoise = new Color32(175, 238, 238, 255);
    public static readonly Color32 Cyan_Turquoise = new Color32(64, 224, 208, 255);
    public static readonly Color32 Cyan_Mediumturquoise = new Color32(72, 209, 204, 255);
    public static readonly Color32 Cyan_Darkturquoise = new Color32(0, 206, 209, 255);
    public static readonly Color32 Cyan_Lightseagreen = new Color32(32, 178, 170, 255);
    public static readonly Color32 Cyan_Cadetblue = new Color32(95, 158, 160, 255);
    public static readonly Color32 Cyan_Darkcyan = new Color32(0, 139, 139, 255);
    public static readonly Color32 Cyan_Teal = new Color32(0, 128, 128, 255);

    public static readonly Color32 Blue_Powderblue = new Color32(176, 224, 230, 255);
    public static readonly Color32 Blue_Lightblue = new Color32(173, 216, 230, 255);
    public static readonly Color32 Blue_Lightskyblue = new Color32(135, 206, 250, 255);
    public static readonly Color32 Blue_Skyblue = new Color32(135, 206, 235, 255);
    public static readonly Color32 Blue_Deepskyblue = new Color32(0, 191, 255, 255);
    public static readonly Color32 Blue_Lightsteelblue = new Color32(176, 196, 222, 255);
    public static readonly Color32 Blue_Dodgerblue = new Color32(30, 144, 255, 255);
    public static readonly Color32 Blue_Cornflowerblue = new Color32(100, 149, 237, 255);
    public static readonly Color32 Blue_Steelblue = new Color32(70, 130, 180, 255);
    public static readonly Color32 Blue_Royalblue = new Color32(65, 105, 225, 255);
    public static readonly Color32 Blue_Blue = new Color32(0, 0, 255, 255);
    public static readonly Color32 Blue_Mediumblue = new Color32(0, 0, 205, 255);
    public static readonly Color32 Blue_Darkblue = new Color32(0, 0, 139, 255);
    public static readonly Color32 Blue_Navy = new Color32(0, 0, 128, 255);
    public static readonly Color32 Blue_Midnightblue = new Color32(25, 25, 112, 255);
    public static readonly Color32 Blue_Mediumslateblue = new Color32(123, 104, 238, 255);
    public static readonly Color32 Blue_Slateblue = new Color32(106, 90, 205, 255);
    public static readonly Color32 Blue_Darkslateblue = new Color32(72, 61, 139, 255);

    public static readonly Color32 Purple_Lavender = new Color32(230, 230, 250, 255);
    public static readonly Color32 Purple_Histle = new Color32(216, 191, 216, 255);
    public static readonly Color32 Purple_Plum = new Color32(221, 160, 221, 255);
    public static readonly Color32 Purple_Violet = new Color32(238, 130, 238, 255);
    public static readonly Color32 Purple_Orchid = new Color32(218, 112, 214, 255);
    /// <summary>
    /// Purple_Fuchsia and Purple_Magenta have the same channels (255, 0, 255), so any comparison
    /// between them will find them equal.
    /// </summary>
    public static readonly Color32 Purple_Fuchsia = new Color32(255, 0, 255, 255);
    public static readonly Color32 Purple_Magenta = new Color32(255, 0, 255, 255);
    public static readonly Color32 Purple_Mediumorchid = new Color32(186, 85, 211, 255);
    public static readonly Color32 Purple_Mediumpurple = new Color32(147, 112, 219, 255);
    public static readonly Color32 Purple_Blueviolet = new Color32(138, 43, 226, 255);
    public static readonly Color32 Purple_Darkviolet = new Color32(148, 0, 211, 255);
    public static readonly Color32 Purple_Darkorchid = new Color32(153, 50, 204, 255);
    public static readonly Color32 Purple_Darkmagenta = new Color32(139, 0, 139, 255);
    public static readonly Color32 Purple_Purple = new Color32(128, 0, 128, 255);
    public static readonly Color32 Purple_Indigo = new Color32(75, 0, 130, 255);

    public static readonly Color32 Pink_Pink = new Color32(255, 192, 203, 255);
    public static readonly Color32 Pink_Lightpink = new Color32(255, 182, 193, 255);
    public static readonly Color32 Pink_Hotpink = new Color32(255, 105, 180, 255);
    public static readonly Color32 Pink_Deeppink = new Color32(255, 20, 147, 255);
    public static readonly Color32 Pink_Mediumvioletred = new Color32(199, 21, 133, 255);
    public static readonly Color32 Pink_Palevioletred = new Color32(219, 112, 147, 255);

    /// <summary>
    /// White_White is plain opaque white, (255, 255, 255, 255).
    /// </summary>
    public static readonly Color32 White_White = new Color32(255, 255, 255, 255);
    public static readonly Color32 White_Snow = new Color32(255, 250, 250, 255);
    public static readonly Color32 White_Honeydew = new Color32(240, 255, 240, 255);
    public static readonly Color32 White_Mintcream = new Color32(245, 255, 250, 255);
    public static readonly Color32 White_Azure = new Color32(240, 255, 255, 255);
    public static readonly Color32 White_Aliceblue = new Color32(240, 248, 255, 255);
    public static readonly Color32 White_Ghostwhite = new Color32(248, 248, 255, 255);
    public static readonly Color32 White_Whitesmoke = new Color32(245, 245, 245, 255);
    public static readonly Color32 White_Seashell = new Color32(255, 245, 238, 255);
    public static readonly Color32 White_Beige = new Color32(245, 245, 220, 255);
    public static readonly Color32 White_Oldlace = new Color32(253, 245, 230, 255);
    public static readonly Color32 White_Floralwhite = new Color32(255, 250, 240, 255);
    public static readonly Color32 White_Ivory = new Color32(255, 255, 240, 255);
    public static readonly Color32 White_Antiquewhite = new Color32(250, 235, 215, 255);
    public static readonly Color32 White_Linen = new Color32(250, 240, 230, 255);
    public static readonly Color32 White_Lavenderblush = new Color32(255, 240, 245, 255);
    public static readonly Color32 White_Mistyrose = new Color32(255, 228, 225, 255);

    public static readonly Color32 Gray_Gainsboro = new Color32(220, 220, 220, 255);
    public static readonly Color32 Gray_Lightgray = new Color32(211, 211, 211, 255);
    public static readonly Color32 Gray_Silver = new Color32(192, 192, 192, 255);
    public static readonly Color32 Gray_Darkgray = new Color32(169, 169, 169, 255);
    public static readonly Color32 Gray_Gray = new Color32(128, 128, 128, 255);
    public static readonly Color32 Gray_Dimgray = new Color32(105, 105, 105, 255);
    public static readonly Color32 Gray_Lightslategray = new Color32(119, 136, 153, 255);
    public static readonly Color32 Gray_Slategray = new Color32(112, 128, 144, 255);
    public static readonly Color32 Gray_Darkslategray = new Color32(47, 79, 79, 255);
    /// <summary>
    /// Black (0, 0, 0) sits under the Gray prefix; it has no group of its own.
    /// </summary>
    public static readonly Color32 Gray_Black = new Color32(0, 0, 0, 255);

    public static readonly Color32 Brown_Cornsilk = new Color32(255, 248, 220, 255);
    public static readonly Color32 Brown_Blanchedalmond = new Color32(255, 235, 205, 255);
    public static readonly Color32 Brown_Bisque = new Color32(255, 228, 196, 255);
    public static readonly Color32 Brown_Navajowhite = new Color32(255, 222, 173, 255);
    public static readonly Color32 Brown_Wheat = new Color32(245, 222, 179, 255);
    public static readonly Color32 Brown_Burlywood = new Color32(222, 184, 135, 255);
    public static readonly Color32 Brown_Tan = new Color32(210, 180, 140, 255);
    public static readonly Color32 Brown_Rosybrown = new Color32(188, 143, 143, 255);
    public static readonly Color32 Brown_Sandybrown = new Color32(244, 164, 96, 255);
    public static readonly Color32 Brown_Goldenrod = new Color32(218, 165, 32, 255);
    public static readonly Color32 Brown_Peru = new Color32(205, 133, 63, 255);
    public static readonly Color32 Brown_Chocolate = new Color32(210, 105, 30, 255);
    public static readonly Color32 Brown_Saddlebrown = new Color32(139, 69, 19, 255);
    public static readonly Color32 Brown_Sienna = new Color32(160, 82, 45, 255);
    public static readonly Color32 Brown_Brown = new Color32(165, 42, 42, 255);
    public static readonly Color32 Brown_Maroon = new Color32(128, 0, 0, 255);

    /// <summary>
    /// Maps enum values to float colours. Each Color32 literal is cast to Color, which scales every
    /// byte by 1/255, so Red_Indianred's 205 becomes about 0.804. The channel values are written
    /// out again here and not read from the fields above, so changing a field does not change what
    /// PresetColor returns. The dictionary is built once, during static initialization of the
    /// class.
    /// </summary>
    static readonly Dictionary<DHTMLColor, Color> m_presetColors = new Dictionary<DHTMLColor, Color>()
    {
      {DHTMLColor.Red_Indianred, (Color) new Color32(205, 92, 92, 255)},
      {DHTMLColor.Red_Lightcoral, (Color) new Color32(240, 128, 128, 255)},
      {DHTMLColor.Red_Salmon, (Color) new Color32(250, 128, 114, 255)},
      {DHTMLColor.Red_Darksalmon,(Color) new Color32(233, 150, 122, 255)},
      {DHTMLColor.Red_Lightsalmon, (Color) new Color32(255, 160, 122, 255)},
      {DHTMLColor.Red_Crimson, (Color) new Color32(220, 20, 60, 255)},
      {DHTMLColor.Red_Red, (Color) new Color32(255, 0, 0, 255)},
      {DHTMLColor.Red_Firebrick, (Color) new Color32(178, 34, 34, 255)},
      {DHTMLColor.Red_Darkred, (Color) new Color32(139, 0, 0, 255)},

      {DHTMLColor.Orange_Coral, (Color) new Color32(255, 127, 80, 255)},
      {DHTMLColor.Orange_Tomato,(Color) new Color32(255, 99, 71, 255)},
      {DHTMLColor.Orange_Orangered, (Color) new Color32(255, 69, 0, 255)},
      {DHTMLColor.Orange_Gold, (Color) new Color32(255, 215, 0, 255)},
      {DHTMLColor.Orange_Orange, (Color) new Color32(255, 165, 0, 255)},
      {DHTMLColor.Orange_Darkorange, (Color) new Color32(255, 140, 0, 255)},

      {DHTMLColor.Yellow_Lightyellow, (Color) new Color32(255, 255, 224, 255)},
      {DHTMLColor.Yellow_Lemonchiffon, (Color) new Color32(255, 250, 205, 255)},
      {DHTMLColor.Yellow_Lightgoldenrodyellow, (Color) new Color32(250, 250, 210, 255)},
      {DHTMLColor.Yellow_Papayawhip, (Color) new Color32(255, 239, 213, 255)},
      {DHTMLColor.Yellow_Moccasin, (Color) new Color32(255, 228, 181, 255)},
      {DHTMLColor.Yellow_Peachpuff, (Color) new Color32(255, 218, 185, 255)},
      {DHTMLColor.Yellow_Palegoldenrod, (Color) new Color32(238, 232, 170, 255)},
      {DHTMLColor.Yellow_Khaki, (Color) new Color32(240, 230, 140, 255)},
      {DHTMLColor.Yellow_Darkkhaki, (Color) new Color32(189, 183, 107, 255)},
      {DHTMLColor.Yellow_Yellow, (Color) new Color32(255, 255, 0, 255)},

      {DHTMLColor.Green_Lawngreen, (Color) new Color32(124, 252, 0, 255)},
      {DHTMLColor.Green_Chartreuse, (Color) new Color32(127, 255, 0, 255)},
      {DHTMLColor.Green_Limegreen, (Color) new Color32(50, 205, 50, 255)},
      {DHTMLColor.Green_Lime, (Color) new Color32(0, 255, 0, 255)},
      {DHTMLColor.Green_Forestgreen, (Color) new Color32(34, 139, 34, 255)},
      {DHTMLColor.Green_Green, (Color) new Color32(0, 128, 0, 255)},
      {DHTMLColor.Green_Darkgreen, (Color) new Color32(0, 100, 0, 255)},
      {DHTMLColor.Green_Greenyellow, (Color) new Color32(173, 255, 47, 255)},
      {DHTMLColor.Green_Yellowgreen, (Color) new Color32(154, 205, 50, 255)},
      {DHTMLColor.Green_Springgreen, (Color) new Color32(0, 255, 127, 255)},
      {DHTMLColor.Green_Mediumspringgreen, (Color) new Color32(0, 250, 154, 255)},
      {DHTMLColor.Green_Lightgreen, (Color) new Color32(144, 238, 144, 255)},
      {DHTMLColor.Green_Palegreen, (Color) new Color32(152, 251, 152, 255)},
      {DHTMLColor.Green_Darkseagreen, (Color) new Color32(143, 188, 143, 255)},
      {DHTMLColor.Green_Mediumseagreen, (Color) new Color32(60, 179, 113, 255)},
      {DHTMLColor.Green_Seagreen, (Color) new Color32(46, 139, 87, 255)},
      {DHTMLColor.Green_Olive, (Color) new Color32(128, 128, 0, 255)},
      {DHTMLColor.Green_Darkolivegreen, (Color) new Color32(85, 107, 47, 255)},
      {DHTMLColor.Green_Olivedrab, (Color) new Color32(107, 142, 35, 255)},

      {DHTMLColor.Cyan_Lightcyan, (Color) new Color32(224, 255, 255, 255)},
      {DHTMLColor.Cyan_Cyan, (Color) new Color32(0, 255, 255, 255)},
      {DHTMLColor.Cyan_Aquamarine, (Color) new Color32(127, 255, 212, 255)},
      {DHTMLColor.Cyan_Mediumaquamarine, (Color) new Color32(102, 205, 170, 255)},
      {DHTMLColor.Cyan_Paleturquoise, (Color) new Color32(175, 238, 238, 255)},
      {DHTMLColor.Cyan_Turquoise, (Color) new Color32(64, 224, 208, 255)},
      {DHTMLColor.Cyan_Mediumturquoise, (Color) new Color32(72, 209, 204, 255)},
      {DHTMLColor.Cyan_Darkturquoise, (Color) new Color32(0, 206, 209, 255)},
      {DHTMLColor.Cyan_Lightseagreen, (Color) new Color32(32, 178, 170, 255)},
      {DHTMLColor.Cyan_Cadetblue, (Color) new Color32(95, 158, 160, 255)},
      {DHTMLColor.Cyan_Darkcyan, (Color) new Color32(0, 139, 139, 255)},
      {DHTMLColor.Cyan_Teal, (Color) new Color32(0, 128, 128, 255)},

      {DHTMLColor.Blue_Powderblue, (Color) new Color32(176, 224, 230, 255)},
      {DHTMLColor.Blue_Lightblue, (Color) new Color32(173, 216, 230, 255)},
      {DHTMLColor.Blue_Lightskyblue, (Color) new Color32(135, 206, 250, 255)},
      {DHTMLColor.Blue_Skyblue, (Color) new Color32(135, 206, 235, 255)},
      {DHTMLColor.Blue_Deepskyblue, (Color) new Color32(0, 191, 255, 255)},
      {DHTMLColor.Blue_Lightsteelblue, (Color) new Color32(176, 196, 222, 255)},
      {DHTMLColor.Blue_Dodgerblue, (Color) new Color32(30, 144, 255, 255)},
      {DHTMLColor.Blue_Cornflowerblue, (Color) new Color32(100, 149, 237, 255)},
      {DHTMLColor.Blue_Steelblue, (Color) new Color32(70, 130, 180, 255)},
      {DHTMLColor.Blue_Royalblue, (Color) new Color32(65, 105, 225, 255)},
      {DHTMLColor.Blue_Blue, (Color) new Color32(0, 0, 255, 255)},
      {DHTMLColor.Blue_Mediumblue, (Color) new Color32(0, 0, 205, 255)},
      {DHTMLColor.Blue_Darkblue, (Color) new Color32(0, 0, 139, 255)},
      {DHTMLColor.Blue_Navy, (Color) new Color32(0, 0, 128, 255)},
      {DHTMLColor.Blue_Midnightblue, (Color) new Color32(25, 25, 112, 255)},
      {DHTMLColor.Blue_Mediumslateblue, (Color) new Color32(123, 104, 238, 255)},
      {DHTMLColor.Blue_Slateblue, (Color) new Color32(106, 90, 205, 255)},
      {DHTMLColor.Blue_Darkslateblue, (Color) new Color32(72, 61, 139, 255)},

      {DHTMLColor.Purple_Lavender, (Color) new Color32(230, 230, 250, 255)},
      {DHTMLColor.Purple_Histle, (Color) new Color32(216, 191, 216, 255)},
      {DHTMLColor.Purple_Plum, (Color) new Color32(221, 160, 221, 255)},
      {DHTMLColor.Purple_Violet, (Color) new Color32(238, 130, 238, 255)},
      {DHTMLColor.Purple_Orchid, (Color) new Color32(218, 112, 214, 255)},
      {DHTMLColor.Purple_Fuchsia, (Color) new Color32(255, 0, 255, 255)},
      {DHTMLColor.Purple_Magenta, (Color) new Color32(255, 0, 255, 255)},
      {DHTMLColor.Purple_Mediumorchid, (Color) new Color32(186, 85, 211, 255)},
      {DHTMLColor.Purple_Mediumpurple, (Color) new Color32(147, 112, 219, 255)},
      {DHTMLColor.Purple_Blueviolet, (Color) new Color32(138, 43, 226, 255)},
      {DHTMLColor.Purple_Darkviolet, (Color) new Color32(148, 0, 211, 255)},
      {DHTMLColor.Purple_Darkorchid, (Color) new Color32(153, 50, 204, 255)},
      {DHTMLColor.Purple_Darkmagenta, (Color) new Color32(139, 0, 139, 255)},
      {DHTMLColor.Purple_Purple, (Color) new Color32(128, 0, 128, 255)},
      {DHTMLColor.Purple_Indigo, (Color) new Color32(75, 0, 130, 255)},

      {DHTMLColor.Pink_Pink, (Color) new Color32(255, 192, 203, 255)},
      {DHTMLColor.Pink_Lightpink, (Color) new Color32(255, 182, 193, 255)},
      {DHTMLColor.Pink_Hotpink, (Color) new Color32(255, 105, 180, 255)},
      {DHTMLColor.Pink_Deeppink, (Color) new Color32(255, 20, 147, 255)},
      {DHTMLColor.Pink_Mediumvioletred, (Color) new Color32(199, 21, 133, 255)},
      {DHTMLColor.Pink_Palevioletred, (Color) new Color32(219, 112, 147, 255)},

      {DHTMLColor.White_White, (Color) new Color32(255, 255, 255, 255)},
      {DHTMLColor.White_Snow, (Color) new Color32(255, 250, 250, 255)},
      {DHTMLColor.White_Honeydew, (Color) new Color32(240, 255, 240, 255)},
      {DHTMLColor.White_Mintcream, (Color) new Color32(245, 255, 250, 255)},
      {DHTMLColor.White_Azure, (Color) new Color32(240, 255, 255, 255)},
      {DHTMLColor.White_Aliceblue, (Color) new Color32(240, 248, 255, 255)},
      {DHTMLColor.White_Ghostwhite, (Color) new Color32(248, 248, 255, 255)},
      {DHTMLColor.White_Whitesmoke, (Color) new Color32(245, 245, 245, 255)},
      {DHTMLColor.White_Seashell, (Color) new Color32(255, 245, 238, 255)},
      {DHTMLColor.White_Beige, (Color) new Color32(245, 245, 220, 255)},
      {DHTMLColor.White_Oldlace, (Color) new Color32(253, 245, 230, 255)},
      {DHTMLColor.White_Floralwhite, (Color) new Color32(255, 250, 240, 255)},
      {DHTMLColor.White_Ivory, (Color) new Color32(255, 255, 240, 255)},
      {DHTMLColor.White_Antiquewhite, (Color) new Color32(250, 235, 215, 255)},
      {DHTMLColor.White_Linen, (Color) new Color32(250, 240, 230, 255)},
      {DHTMLColor.White_Lavenderblush, (Color) new Color32(255, 240, 245, 255)},
      {DHTMLColor.White_Mistyrose, (Color) new Color32(255, 228, 225, 255)},

      {DHTMLColor.Gray_Gainsboro, (Color) new Color32(220, 220, 220, 255)},
      {DHTMLColor.Gray_Lightgray, (Color) new Color32(211, 211, 211, 255)},
      {DHTMLColor.Gray_Silver, (Color) new Color32(192, 192, 192, 255)},
      {DHTMLColor.Gray_Darkgray, (Color) new Color32(169, 169, 169, 255)},
      {DHTMLColor.Gray_Gray, (Color) new Color32(128, 128, 128, 255)},
      {DHTMLColor.Gray_Dimgray, (Color) new Color32(105, 105, 105, 255)},
      {DHTMLColor.Gray_Lightslategray, (Color) new Color32(119, 136, 153, 255)},
      {DHTMLColor.Gray_Slategray, (Color) new Color32(112, 128, 144, 255)},
      {DHTMLColor.Gray_Darkslategray, (Color) new Color32(47, 79, 79, 255)},
      {DHTMLColor.Gray_Black, (Color) new Color32(0, 0, 0, 255)},

      {DHTMLColor.Brown_Cornsilk, (Color) new Color32(255, 248, 220, 255)},
      {DHTMLColor.Brown_Blanchedalmond, (Color) new Color32(255, 235, 205, 255)},
      {DHTMLColor.Brown_Bisque, (Color) new Color32(255, 228, 196, 255)},
      {DHTMLColor.Brown_Navajowhite, (Color) new Color32(255, 222, 173, 255)},
      {DHTMLColor.Brown_Wheat, (Color) new Color32(245, 222, 179, 255)},
      {DHTMLColor.Brown_Burlywood, (Color) new Color32(222, 184, 135, 255)},
      {DHTMLColor.Brown_Tan, (Color) new Color32(210, 180, 140, 255)},
      {DHTMLColor.Brown_Rosybrown, (Color) new Color32(188, 143, 143, 255)},
      {DHTMLColor.Brown_Sandybrown, (Color) new Color32(244, 164, 96, 255)},
      {DHTMLColor.Brown_Goldenrod, (Color) new Color32(218, 165, 32, 255)},
      {DHTMLColor.Brown_Peru, (Color) new Color32(205, 133, 63, 255)},
      {DHTMLColor.Brown_Chocolate, (Color) new Color32(210, 105, 30, 255)},
      {DHTMLColor.Brown_Saddlebrown, (Color) new Color32(139, 69, 19, 255)},
      {DHTMLColor.Brown_Sienna, (Color) new Color32(160, 82, 45, 255)},
      {DHTMLColor.Brown_Brown, (Color) new Color32(165, 42, 42, 255)},
      {DHTMLColor.Brown_Maroon, (Color) new Color32(128, 0, 0, 255)},
    };

    /// <summary>
    /// Looks up the table entry and returns a new Color with alpha set to exactly 1. The indexer
    /// throws KeyNotFoundException for a DHTMLColor value with no entry, such as an integer cast to
    /// the enum.
    /// </summary>
    public static Color PresetColor(DHTMLColor color)
    {
      var col = m_presetColors[color];
      // Only r, g and b are taken from the table, so the alpha stored there never reaches the
      // caller.
      return new Color(col.r, col.g, col.b, 1);
    }
    /// <summary>
    /// Same lookup as the one-argument overload, and it throws the same way on a missing key. This
    /// method does not clamp alpha, so a value outside 0..1 is passed into the returned Color as
    /// given.
    /// </summary>
    public static Color PresetColor(DHTMLColor color, float alpha)
    {
      var col = m_presetColors[color];
      return new Color(col.r, col.g, col.b, alpha);
    }

    /// <summary>
    /// Returns one of five fixed shades from the chosen palette. Indexes run from 0 to 4. Mathf.Max
    /// turns any negative index into 0, and the shared default label sends any index above 4 to the
    /// entry for case 4. For example, Palete(MonoWarm_1, -3) gives case 0, and Palete(MonoCold_1,
    /// 9, 0.5f) gives (0.29, 0.71, 1.0, 0.5). A palette that matches no branch falls through to
    /// opaque black.
    /// </summary>
    public static Color Palete(DColorPalete palete, int colorIndex, float alpha = 1)
    {
      // In MonoWarm_1 every channel grows from step 0 to step 4, going from (0.26, 0.06, 0.07) to
      // (1.0, 0.71, 0.29).
      if(palete == DColorPalete.MonoWarm_1) {
        // Index 0 is the smallest key a switch here can see, so cases 0..4 plus default cover
        // every int.
        switch(Mathf.Max(colorIndex, 0)) {
          case 0: return new Color(0.26f, 0.06f, 0.07f, alpha);
          case 1: return new Color(0.58f, 0.12f, 0.17f, alpha);
          case 2: return new Color(0.82f, 0.23f, 0.23f, alpha);
          case 3: return new Color(1.0f, 0.5f, 0.26f, alpha);
          // Writing default and case 4 on the same section makes any index of 4 or more return
          // this colour. Removing default would let large indexes drop out of the switch and
          // return black.
          default: case 4: return new Color(1.0f, 0.71f, 0.29f, alpha);
        }
      }
      else if(palete == DColorPalete.MonoAcid_1) {
        // In MonoAcid_1, steps 0 and 1 are dark with blue highest, and steps 2 to 4 have green
        // highest.
        switch(Mathf.Max(colorIndex, 0)) {
          case 0: return new Color(0.08f, 0.07f, 0.11f, alpha);
          case 1: return new Color(0.18f, 0.17f, 0.33f, alpha);
          case 2: return new Color(0.18f, 0.62f, 0.42f, alpha);
          case 3: return new Color(0.38f, 0.89f, 0.38f, alpha);
          default: case 4: return new Color(0.84f, 0.99f, 0.34f, alpha);
        }
      }
      else if(palete == DColorPalete.TriAcid_1) {
        // In TriAcid_1, blue is highest for steps 0 to 2 and then drops, while red and green rise;
        // step 4 is (0.97, 0.93, 0.58).
        switch(Mathf.Max(colorIndex, 0)) {
          case 0: return new Color(0.34f, 0.24f, 0.85f, alpha);
          case 1: return new Color(0.31f, 0.52f, 0.75f, alpha);
          case 2: return new Color(0.40f, 0.77f, 0.73f, alpha);
          case 3: return new Color(0.66f, 0.91f, 0.65f, alpha);
          default: case 4: return new Color(0.97f, 0.93f, 0.58f, alpha);
        }
      }
      else if(palete == DColorPalete.MonoCold_1) {
        // Each MonoCold_1 entry is the MonoWarm_1 entry at the same index with red and blue
        // swapped. For example, warm step 3 is (1.0, 0.5, 0.26) and cold step 3 is (0.26, 0.5,
        // 1.0). Keep that symmetry in mind when editing either palette.
        switch(Mathf.Max(colorIndex, 0)) {
          case 0: return new Color(0.07f, 0.06f, 0.26f, alpha);
          case 1: return new Color(0.17f, 0.12f, 0.58f, alpha);
          case 2: return new Color(0.23f, 0.23f, 0.82f, alpha);
          case 3: return new Color(0.26f, 0.5f, 1.0f, alpha);
          default: case 4: return new Color(0.29f, 0.71f, 1.0f, alpha);
        }
      }
      // Reached only when palete matches none of the four branches. The alpha argument is ignored
      // here, and the result is opaque black.
      return Color.black;
    }

    /// <summary>
    /// Converting from HSV to RGB color space.
    /// </summary>
    public static Color HSVToRGB(DColorHSV hsvColor)
    {
      // Passes the struct's h, s and v to the float overload, so the same clamping and the same
      // 0..1 hue scale apply.
      return HSVToRGB(hsvColor.h, hsvColor.s, hsvColor.v);
    }

    /// <summary>
    /// Converting from HSV to RGB color space.
    /// </summary>
    public static Color HSVToRGB(float h, float s, float v)
    {
      // Hue arrives normalized. After clamping to 0..1 it is scaled to degrees, so 0.25 becomes
      // 90.
      h = Mathf.Clamp01(h) * 360.0f; // (degree)
      // A hue of exactly 1 becomes 360 degrees, which is the same colour as 0. Without this wrap
      // no sector test below would match, since the last one is h < 360, and r, g and b would stay
      // 0, giving black.
      if(h == 360.0f) h = 0.0f;
      // Out-of-range saturation and value are clamped, not rejected, so s = 2 acts like s = 1.
      s = Mathf.Clamp01(s);
      v = Mathf.Clamp01(v);

      float r = 0, g = 0, b = 0;

      // v is the largest channel of the result, and c (chroma) is how far that channel sits above
      // the smallest one.
      float max = v;
      float c = max * s;

      float h_;
      // h_ is the hue measured in 60-degree sectors, from 0 up to but not including 6. The x term
      // below rises from 0 to c and falls back across each pair of sectors. For h = 30 degrees, h_
      // = 0.5 and x = c * (1 - |0.5 - 1|) = 0.5c.
      h_ = h / 60;

      //x component of color vector
      float x = c * (1 - Mathf.Abs(h_ % 2 - 1));

      // m raises all three channels equally, so the largest channel equals v and the smallest
      // equals v - c.
      float m = v - c;

      // Each branch covers one 60-degree sector. It puts c + m on the main channel, x + m on the
      // channel that is changing, and m on the smallest one. Example: h = 0.5 (180 degrees), s =
      // 1, v = 1 gives c = 1, h_ = 3, x = 1 and m = 0. That fails h < 180, matches h < 240, and
      // returns (0, 1, 1).
      if(h < 60) {
        r = c + m;
        g = x + m;
        b = m;
      }
      else if(h < 120) {
        r = x + m;
        g = c + m;
        b = m;
      }
      else if(h < 180) {
        r = m;
        g = c + m;
        b = x + m;
      }
      else if(h < 240) {
        r = m;
        g = x + m;
        b = c + m;
      }
      else if(h < 300) {
        r = x + m;
        g = m;
        b = c + m;
      }
      else if(h < 360) {
        r = c + m;
        g = m;
        b = x + m;
      }
      // The three-argument Color constructor sets alpha to 1, so the result is always opaque. Hue
      // and saturation can only set the colour.
      return new Color(r, g, b);
    }

    /// <summary>
    /// Gets the color hue.
    /// </summary>
    /// <returns>The color hue.</returns>
    /// <param name="color">The selected color.</param>
    /// <param name="normalized">Should the hue be normalized [0.0, 1.0] or scale [0.0, 360.0]</param>
    public static float GetHue(Color color, bool normalized = true)
    {
      // Alpha is not read, so only r, g and b affect the hue.
      float r = color.r;
      float g = color.g;
      float b = color.b;

      // The hue comes from which channel is largest and how the other two compare, scaled by the
      // spread c between the largest and smallest.
      float max = Mathf.Max(r, g, b);
      float min = Mathf.Min(r, g, b);
      float c = max - min;
      float h = 0.0f;
      // With an exact float match between max and min there is no hue to find, and returning 0
      // also avoids dividing by zero below.
      if(c == 0) //white, black or gray
      {
        h = 0.0f;
      }
      else if(max == r)
      {
        // When red is largest, (g - b) / c lies in -1..1. Adding 6 and taking % 6 moves negative
        // results into 5..6, so the hue stays in 0..360. For example, (1, 0, 0.5) gives -0.5 + 6 =
        // 5.5, which is 330 degrees, and (1, 0.5, 0) gives 30 degrees. If red and green are tied
        // for largest, this branch wins because it is tested first: (1, 1, 0) gives 60 degrees.
        h = 60 * ((((g - b) / c) + 6) % 6);
      }
      else if(max == g)
      {
        // Green-dominant hues are centred on 120 degrees: the offset 2 times 60, moved by up to
        // one sector either way.
        h = 60 * (((b - r) / c) + 2);
      }
      else if(max == b)
      {
        // Blue-dominant hues are centred on 240 degrees. For (0, 0, 1) this gives 60 * (0 + 4) =
        // 240.
        h = 60 * (((r - g) / c) + 4);
      }
      // Dividing by 360 gives the same 0..1 scale that HSVToRGB expects, so 30 degrees becomes
      // about 0.083.
      if(normalized)
        return h / 360.0f;
      else return h;
    }

    /// <summary>
    /// Converting RGB color to HSV color.
    /// </summary>
    public static DColorHSV RGBToHSV(Color color)
    {
      // Alpha is dropped here as well, so the returned HSV has no alpha component.
      float r = color.r;
      float g = color.g;
      float b = color.b;

      float max = Mathf.Max(r, g, b);
      float min = Mathf.Min(r, g, b);
      // The hue steps from here on repeat GetHue's formula. If the formula changes in one method,
      // change the other too, or the two will give different hues for the same colour.
      float c = max - min;
      float h = 0.0f;
      if(c == 0) //white, black or gray
      {
        h = 0.0f;
      }
      else if(max == r)
      {
        // The +6 and % 6 keep hues with a negative red sector (blue above green) inside 300..360
        // degrees, as in GetHue.
        h = 60 * ((((g - b) / c) + 6) % 6);
      }
      else if(max == g)
      {
        h = 60 * (((b - r) / c) + 2);
      }
      else if(max == b)
      {
        h = 60 * (((r - g) / c) + 4);
      }

      float s = 0;
      // Saturation is chroma divided by the largest channel. The max == 0 check avoids 0/0 for
      // black and gives black a saturation of 0.
      if(max == 0) s = 0;
      else s = (max - min) / max;
      float v = 0;
      v = max;
      // Hue is stored normalized to 0..1 while s and v are already 0..1. Passing the result to
      // HSVToRGB returns the input for these cases: (1, 0.5, 0) becomes h = 30/360, s = 1, v = 1,
      // and converts back to (1, 0.5, 0).
      return new DColorHSV(h / 360.0f, s, v);
    }

    /// <summary>
    /// Converting Color color to hex string.
    /// </summary>
    public static string RGBToHex(Color color)
    {
      // The implicit conversion from Color to Color32 turns each float channel into a byte.
      Color32 color32 = color;
      // The "X2" format writes each byte as two uppercase hex digits, adding a leading zero if
      // needed, so the result is always "#" plus six characters and alpha is left out.
      // Red_Indianred (205, 92, 92) becomes "#CD5C5C", and a channel of 10 becomes "0A".
      return "#" + color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
    }

    /// <summary>
    /// Converting hex string to a Color value.
    /// </summary>
    public static Color HexToRGB(string colorHex)
    {
      int value = 182;
      string number = value.ToString("X");
      int intVal = int.Parse(number, System.Globalization.NumberStyles.HexNumber);
      return Color.red;
    }
  }
}

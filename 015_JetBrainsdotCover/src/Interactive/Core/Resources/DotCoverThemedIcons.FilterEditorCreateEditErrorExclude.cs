/*
 * Holds four themed 16 by 16 icons as nested classes of DotCoverThemedIcons, each marked
 * [CompiledIconCs] and derived from CompiledIconCsClass of the JetBrains icon library. Every
 * nested class pairs a public static IconId, built from its own type, with three private SVG
 * strings: Image_Color, Image_Gray and Image_GrayDark. Only the color strings define
 * linearGradient elements, which paths reference through url(#Fn); the gray pair uses flat hex
 * fills. Every SVG opens with the same full-canvas path at opacity 0. The remarks above each
 * string list the shape fills in lowercase hex, starting from that invisible path as #0.
 */
using JetBrains.Application.Icons.CompiledIconsCs;
using JetBrains.UI.Icons;

namespace JetBrains.dotCover.Interactive.Core.Resources
{
  public sealed partial class DotCoverThemedIcons
  {
    /// <summary>
    /// Draws a large shape over x 4 to 16 and y 3 to 16 with a second shape inset inside it, plus a
    /// small figure in the top-left 7 by 9 area. In Image_Color the remarks line up path by path:
    /// #1 fill:#3f8187 is the second path's #3F8187, and #2 and #4 read url(#...) because those
    /// paths use gradients F2 and F4, whose ids repeat the path index. The gray strings mirror each
    /// other: outer shapes #F4F4F4 with inner #313131 on light, #242424 with #C4C4C4 on dark, while
    /// the small figure keeps an amber tone (#C27C19, #E9A34C).
    /// </summary>
    [CompiledIconCs]
    public sealed class FilterEditorCreate : CompiledIconCsClass
    {
      /// <summary>
      /// Derived from typeof(DotCoverThemedIcons.FilterEditorCreate) rather than from a string, so
      /// the identifier stays bound to this class through a rename made by refactoring. The SVG
      /// constants are private, so Id is the only public member this class declares.
      /// </summary>
      public static IconId Id = new CompiledIconCsId(typeof (DotCoverThemedIcons.FilterEditorCreate));

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: fill:#3f8187</remarks>
      /// <remarks>#2: url(#...)</remarks>
      /// <remarks>#3: fill:#877000</remarks>
      /// <remarks>#4: url(#...)</remarks>
      /// <remarks>#5: fill:#877000</remarks>
      private const string Image_Color = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><path fill-rule='evenodd' d='M4,3L4,4.3509999999999991L8,9.3509999999999991L8,16L9.4140000000000015,16L12,13.413999999999987L12,9.3509999999999991L16,4.3509999999999991L16,3L4,3Z' fill='#3F8187'/><linearGradient id='F2' x1='-7.62939E-07' y1='0.500006' x2='1' y2='0.500006'><stop offset='0' stop-color='#B8E3FF'/><stop offset='0.39877301454544067' stop-color='#F5F5F5'/><stop offset='1' stop-color='#70BCE5'/></linearGradient><path fill-rule='evenodd' d='M15,4L11,9L11,13L9,15L9,9L5,4L15,4Z' fill='url(#F2)'/><path fill-rule='evenodd' d='M5,1L5,0L2,0L2,1L0,1L0,8L2,8L2,9L5,9L5,8L7,8L7,1L5,1Z' fill='#877000'/><linearGradient id='F4' x1='0.499998' y1='-0.0178484' x2='0.499998' y2='1.03587'><stop offset='0' stop-color='#FFFDDE'/><stop offset='1' stop-color='#FFF45E'/></linearGradient><path fill-rule='evenodd' d='M6,6L5,6L5,7L6,7M2,6L1,6L1,7L2,7M6,2L5,2L5,3L6,3M2,2L1,2L1,3L2,3M6,4L6,5L5,5L5,6L4,6L4,8L3,8L3,6L2,6L2,5L1,5L1,4L2,4L2,3L3,3L3,1L4,1L4,3L5,3L5,4L6,4Z' fill='url(#F4)'/><path fill-rule='evenodd' d='M3,5L4,5L4,4L3,4L3,5Z' fill='#877000'/></g></svg>";

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: fill:#f4f4f4</remarks>
      /// <remarks>#2: fill:#313131</remarks>
      /// <remarks>#3: fill:#f4f4f4</remarks>
      /// <remarks>#4: fill:#c27c19</remarks>
      /// <remarks>#5: fill:#ebebeb</remarks>
      private const string Image_Gray = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><path fill-rule='evenodd' d='M4,3L4,4.3509999999999991L8,9.3509999999999991L8,16L9.4140000000000015,16L12,13.413999999999987L12,9.3509999999999991L16,4.3509999999999991L16,3L4,3Z' fill='#F4F4F4'/><path fill-rule='evenodd' d='M15,4L11,9L11,13L9,15L9,9L5,4L15,4Z' fill='#313131'/><path fill-rule='evenodd' d='M5,1L5,0L2,0L2,1L0,1L0,8L2,8L2,9L5,9L5,8L7,8L7,1L5,1Z' fill='#F4F4F4'/><path fill-rule='evenodd' d='M6,6L5,6L5,7L6,7M2,6L1,6L1,7L2,7M6,2L5,2L5,3L6,3M2,2L1,2L1,3L2,3M6,4L6,5L5,5L5,6L4,6L4,8L3,8L3,6L2,6L2,5L1,5L1,4L2,4L2,3L3,3L3,1L4,1L4,3L5,3L5,4L6,4Z' fill='#C27C19'/><path fill-rule='evenodd' d='M3,5L4,5L4,4L3,4L3,5Z' fill='#EBEBEB'/></g></svg>";

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: fill:#242424</remarks>
      /// <remarks>#2: fill:#c4c4c4</remarks>
      /// <remarks>#3: fill:#242424</remarks>
      /// <remarks>#4: fill:#e9a34c</remarks>
      /// <remarks>#5: fill:#292929</remarks>
      private const string Image_GrayDark = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><path fill-rule='evenodd' d='M4,3L4,4.3509999999999991L8,9.3509999999999991L8,16L9.4140000000000015,16L12,13.413999999999987L12,9.3509999999999991L16,4.3509999999999991L16,3L4,3Z' fill='#242424'/><path fill-rule='evenodd' d='M15,4L11,9L11,13L9,15L9,9L5,4L15,4Z' fill='#C4C4C4'/><path fill-rule='evenodd' d='M5,1L5,0L2,0L2,1L0,1L0,8L2,8L2,9L5,9L5,8L7,8L7,1L5,1Z' fill='#242424'/><path fill-rule='evenodd' d='M6,6L5,6L5,7L6,7M2,6L1,6L1,7L2,7M6,2L5,2L5,3L6,3M2,2L1,2L1,3L2,3M6,4L6,5L5,5L5,6L4,6L4,8L3,8L3,6L2,6L2,5L1,5L1,4L2,4L2,3L3,3L3,1L4,1L4,3L5,3L5,4L6,4Z' fill='#E9A34C'/><path fill-rule='evenodd' d='M3,5L4,5L4,4L3,4L3,5Z' fill='#292929'/></g></svg>";
    }

    /// <summary>
    /// Draws a band with corners (0,11.586), (0,16), (4.414,16), (14.207,6.207) and (9.793,1.793),
    /// running from the bottom-left corner toward the upper right. A cap with rounded corners that
    /// reach x 15.707 sits on top of it, and a thin highlight runs from (10,4) to (3,11).
    /// Image_Color fills paths #1 to #4 with gradients F1 to F4. F2 runs from (0.185,0.119) to
    /// (0.890,0.824) as bounding-box fractions, the SVG default, so it shades the cap diagonally.
    /// In the gray strings the highlight becomes #EBEBEB or #292929. Coordinates such as 14.207 and
    /// 14.206999999999994 differ only by floating-point noise, so every variant traces the same
    /// outline.
    /// </summary>
    [CompiledIconCs]
    public sealed class FilterEditorEdit : CompiledIconCsClass
    {
      /// <summary>
      /// Depends only on the nested class type, so changes to any of the three SVG strings below
      /// leave this identifier and anything keyed on it unchanged.
      /// </summary>
      public static IconId Id = new CompiledIconCsId(typeof (DotCoverThemedIcons.FilterEditorEdit));

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: url(#...)</remarks>
      /// <remarks>#2: url(#...)</remarks>
      /// <remarks>#3: url(#...)</remarks>
      /// <remarks>#4: url(#...)</remarks>
      /// <remarks>#5: fill:#ffffff</remarks>
      private const string Image_Color = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><linearGradient id='F1' x1='0.500001' y1='-0.156414' x2='0.500001' y2='1.00854'><stop offset='0' stop-color='#00991B'/><stop offset='1' stop-color='#005D10'/></linearGradient><path fill-rule='evenodd' d='M0,11.586000000000013L0,16L4.4140000000000015,16L14.206999999999994,6.2069999999999936L9.7930000000000064,1.7930000000000064L0,11.586000000000013Z' fill='url(#F1)'/><linearGradient id='F2' x1='0.185325' y1='0.118638' x2='0.890432' y2='0.823768'><stop offset='0' stop-color='#874619'/><stop offset='1' stop-color='#460000'/></linearGradient><path fill-rule='evenodd' d='M11.293000000000006,0.29300000000000637L9.7930000000000064,1.7930000000000064L14.206999999999994,6.2069999999999936L15.706999999999994,4.7069999999999936C16.098,4.3160000000000025,16.098,3.6839999999999975,15.706999999999994,3.2930000000000064L12.706999999999994,0.29300000000000637C12.510999999999996,0.097000000000008413,12.254999999999995,0,12,0L12,0C11.744,0,11.488,0.097000000000008413,11.293000000000006,0.29300000000000637Z' fill='url(#F2)'/><linearGradient id='F3' x1='0.5' y1='1.52588E-05' x2='0.5' y2='1.01732'><stop offset='0' stop-color='#FDFFC7'/><stop offset='1' stop-color='#FF9128'/></linearGradient><path fill-rule='evenodd' d='M11,2L14,5L15,4L12,1L11,2Z' fill='url(#F3)'/><linearGradient id='F4' x1='0.499999' y1='0.0165253' x2='0.499999' y2='1.00001'><stop offset='0' stop-color='#B3FF00'/><stop offset='1' stop-color='#91CF00'/></linearGradient><path fill-rule='evenodd' d='M2,11L5,14L13,6L10,3M1,15L4,15L1,12L1,15Z' fill='url(#F4)'/><path fill-rule='evenodd' d='M10,4L3,11L4,11L10,5L10,4Z' fill='#FFFFFF'/></g></svg>";

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: fill:#f4f4f4</remarks>
      /// <remarks>#2: fill:#313131</remarks>
      /// <remarks>#3: fill:#313131</remarks>
      /// <remarks>#4: fill:#ebebeb</remarks>
      private const string Image_Gray = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><path fill-rule='evenodd' d='M0,11.586000000000013L0,16L4.4140000000000015,16L14.207,6.2069999999999936L9.793,1.7930000000000064L0,11.586000000000013Z' fill='#F4F4F4'/><path fill-rule='evenodd' d='M11.293,0.29300000000000637L9.793,1.7930000000000064L14.207,6.2069999999999936L15.707,4.7069999999999936C16.098,4.3160000000000025,16.098,3.6839999999999975,15.707,3.2930000000000064L12.707,0.29300000000000637C12.316000000000003,-0.098000000000013188,11.684000000000001,-0.098000000000013188,11.293,0.29300000000000637Z' fill='#F4F4F4'/><path fill-rule='evenodd' d='M15,4L14,5L11,2L12,1L15,4Z' fill='#313131'/><path fill-rule='evenodd' d='M1,15L4,15L1,12M10,3L2,11L5,14L13,6L10,3Z' fill='#313131'/><path fill-rule='evenodd' d='M10,4L3,11L4,11L10,5L10,4Z' fill='#EBEBEB'/></g></svg>";

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: fill:#242424</remarks>
      /// <remarks>#2: fill:#c4c4c4</remarks>
      /// <remarks>#3: fill:#c4c4c4</remarks>
      /// <remarks>#4: fill:#292929</remarks>
      private const string Image_GrayDark = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><path fill-rule='evenodd' d='M0,11.586000000000013L0,16L4.4140000000000015,16L14.207,6.2069999999999936L9.793,1.7930000000000064L0,11.586000000000013Z' fill='#242424'/><path fill-rule='evenodd' d='M11.293,0.29300000000000637L9.793,1.7930000000000064L14.207,6.2069999999999936L15.707,4.7069999999999936C16.098,4.3160000000000025,16.098,3.6839999999999975,15.707,3.2930000000000064L12.707,0.29300000000000637C12.316000000000003,-0.098000000000013188,11.683999999999997,-0.098000000000013188,11.293,0.29300000000000637Z' fill='#242424'/><path fill-rule='evenodd' d='M15,4L14,5L11,2L12,1L15,4Z' fill='#C4C4C4'/><path fill-rule='evenodd' d='M1,15L4,15L1,12M10,3L2,11L5,14L13,6L10,3Z' fill='#C4C4C4'/><path fill-rule='evenodd' d='M10,4L3,11L4,11L10,5L10,4Z' fill='#292929'/></g></svg>";
    }

    /// <summary>
    /// Draws two circles centred on (8,8): an outer one of radius 7 spanning 1 to 15, and an inner
    /// one of radius 6 spanning 2 to 14. On top sits a white bar 8 wide and 2 tall, from (4,7) to
    /// (12,9). In Image_Color, gradient F2 keeps x1 and x2 at about 0.5 while y runs from about
    /// 0.02 to 1, so the inner disc shades vertically from #FF7A00 at the top to #FF0000 at the
    /// bottom. Both gray strings keep the disc red (#E51300 light, #E31500 dark) and the bar white,
    /// changing only the outer ring between #F4F4F4 and #242424.
    /// </summary>
    [CompiledIconCs]
    public sealed class FilterEditorError : CompiledIconCsClass
    {
      /// <summary>
      /// Uses the same typeof-based construction as the other icon identifiers, so each nested
      /// class carries an IconId distinct from its siblings without any hand-written key.
      /// </summary>
      public static IconId Id = new CompiledIconCsId(typeof (DotCoverThemedIcons.FilterEditorError));

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: url(#...)</remarks>
      /// <remarks>#2: url(#...)</remarks>
      /// <remarks>#3: fill:#ffffff</remarks>
      private const string Image_Color = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><linearGradient id='F1' x1='0.499999' y1='4.35965E-06' x2='0.499999' y2='1'><stop offset='0' stop-color='#7C2B00'/><stop offset='1' stop-color='#460000'/></linearGradient><path fill-rule='evenodd' d='M1,8C1,11.866000000000014,4.134,15,8,15L8,15C11.866,15,15,11.866000000000014,15,8L15,8C15,4.1339999999999861,11.866,1,8,1L8,1C4.134,1,1,4.1339999999999861,1,8Z' fill='url(#F1)'/><linearGradient id='F2' x1='0.499999' y1='0.0208384' x2='0.499999' y2='1.00003'><stop offset='0' stop-color='#FF7A00'/><stop offset='1' stop-color='#FF0000'/></linearGradient><path fill-rule='evenodd' d='M2,8C2,11.313999999999993,4.686000000000007,14,8,14L8,14C11.313999999999993,14,14,11.313999999999993,14,8L14,8C14,4.686000000000007,11.313999999999993,2,8,2L8,2C4.686000000000007,2,2,4.686000000000007,2,8Z' fill='url(#F2)'/><path fill-rule='evenodd' d='M12,9L4,9L4,7L12,7L12,9Z' fill='#FFFFFF'/></g></svg>";

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: fill:#f4f4f4</remarks>
      /// <remarks>#2: fill:#e51300</remarks>
      /// <remarks>#3: fill:#ffffff</remarks>
      private const string Image_Gray = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><path fill-rule='evenodd' d='M15,8C15,11.866000000000014,11.866,15,8,15C4.134,15,1,11.866000000000014,1,8C1,4.1339999999999861,4.134,1,8,1C11.866,1,15,4.1339999999999861,15,8Z' fill='#F4F4F4'/><path fill-rule='evenodd' d='M14,8C14,11.313999999999993,11.314,14,8,14C4.686,14,2,11.313999999999993,2,8C2,4.6870000000000118,4.686,2,8,2C11.314,2,14,4.6870000000000118,14,8Z' fill='#E51300'/><path fill-rule='evenodd' d='M12,9L4,9L4,7L12,7L12,9Z' fill='#FFFFFF'/></g></svg>";

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: fill:#242424</remarks>
      /// <remarks>#2: fill:#e31500</remarks>
      /// <remarks>#3: fill:#ffffff</remarks>
      private const string Image_GrayDark = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><path fill-rule='evenodd' d='M15,8C15,11.866000000000014,11.866,15,8,15C4.134,15,1,11.866000000000014,1,8C1,4.1339999999999861,4.134,1,8,1C11.866,1,15,4.1339999999999861,15,8Z' fill='#242424'/><path fill-rule='evenodd' d='M14,8C14,11.313999999999993,11.314,14,8,14C4.686,14,2,11.313999999999993,2,8C2,4.6870000000000118,4.686,2,8,2C11.314,2,14,4.6870000000000118,14,8Z' fill='#E31500'/><path fill-rule='evenodd' d='M12,9L4,9L4,7L12,7L12,9Z' fill='#FFFFFF'/></g></svg>";
    }

    /// <summary>
    /// Draws a full-canvas circle of radius 8, a radius 7 circle inside it, and a white radius 5
    /// disc split by two parallel chords. The chords run from (12.168,5.245) to (5.246,12.169) and
    /// from (3.832,10.755) to (10.754,3.831). Their x+y sums are about 17.414 and 14.586, so the
    /// gap between them is (17.414 - 14.586) / √2 ≈ 2 units, leaving a diagonal bar of the middle
    /// ring showing across the disc. In the gray strings the split disc takes a shade close to the
    /// outer circle: #EBEBEB beside #F4F4F4 on light, and #292929 beside #242424 on dark.
    /// </summary>
    [CompiledIconCs]
    public sealed class FilterEditorExclude : CompiledIconCsClass
    {
      /// <summary>
      /// Built from typeof of this nested class like its three siblings. Because the field is
      /// initialised inline, it is set before any static member of FilterEditorExclude is first
      /// used.
      /// </summary>
      public static IconId Id = new CompiledIconCsId(typeof (DotCoverThemedIcons.FilterEditorExclude));

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: url(#...)</remarks>
      /// <remarks>#2: url(#...)</remarks>
      /// <remarks>#3: fill:#ffffff</remarks>
      private const string Image_Color = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><linearGradient id='F1' x1='0.5' y1='0.00518799' x2='0.5' y2='1.01044'><stop offset='0' stop-color='#685846'/><stop offset='1' stop-color='#2A241D'/></linearGradient><path fill-rule='evenodd' d='M0,8C0,12.418999999999983,3.5819999999999936,16,8,16L8,16C12.418000000000006,16,16,12.418999999999983,16,8L16,8C16,3.5809999999999889,12.418000000000006,0,8,0L8,0C3.5819999999999936,0,0,3.5809999999999889,0,8Z' fill='url(#F1)'/><linearGradient id='F2' x1='0.499999' y1='0' x2='0.499999' y2='1.01193'><stop offset='0' stop-color='#D9B68D'/><stop offset='1' stop-color='#A87E51'/></linearGradient><path fill-rule='evenodd' d='M1,8C1,11.865000000000009,4.1350000000000051,15,8,15L8,15C11.864999999999995,15,15,11.865000000000009,15,8L15,8C15,4.1349999999999909,11.864999999999995,1,8,1L8,1C4.1350000000000051,1,1,4.1349999999999909,1,8Z' fill='url(#F2)'/><path fill-rule='evenodd' d='M12.168000000000006,5.2450000000000045L5.2459999999999951,12.168999999999983C6.0360000000000014,12.690999999999974,6.980000000000004,13,8,13C10.762,13,13,10.762,13,8C13,6.9809999999999945,12.691000000000003,6.0360000000000014,12.168000000000006,5.2450000000000045ZM3.8319999999999936,10.754999999999995C3.3089999999999975,9.9639999999999986,3,9.018,3,8C3,5.2379999999999995,5.2379999999999995,3,8,3C9.019999999999996,3,9.9639999999999986,3.3079999999999927,10.754000000000005,3.8309999999999889L3.8319999999999936,10.754999999999995Z' fill='#FFFFFF'/></g></svg>";

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: fill:#f4f4f4</remarks>
      /// <remarks>#2: fill:#313131</remarks>
      /// <remarks>#3: fill:#ebebeb</remarks>
      private const string Image_Gray = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><path fill-rule='evenodd' d='M16,8C16,12.418999999999983,12.418,16,8,16C3.5820000000000007,16,0,12.418999999999983,0,8C0,3.5809999999999889,3.5820000000000007,0,8,0C12.418,0,16,3.5809999999999889,16,8Z' fill='#F4F4F4'/><path fill-rule='evenodd' d='M15,8C15,11.865000000000009,11.864999999999998,15,8,15C4.1350000000000016,15,1,11.865000000000009,1,8C1,4.1349999999999909,4.1350000000000016,1,8,1C11.864999999999998,1,15,4.1349999999999909,15,8Z' fill='#313131'/><path fill-rule='evenodd' d='M12.168,5.2450000000000045L5.2459999999999987,12.168999999999983C6.0360000000000014,12.690999999999974,6.98,13,8,13C10.762,13,13,10.762,13,8C13,6.9809999999999945,12.691000000000003,6.0360000000000014,12.168,5.2450000000000045ZM3.8320000000000007,10.754999999999995C3.3090000000000011,9.9639999999999986,3,9.018,3,8C3,5.2379999999999995,5.2379999999999995,3,8,3C9.02,3,9.9639999999999986,3.3079999999999927,10.754000000000001,3.8309999999999889L3.8320000000000007,10.754999999999995Z' fill='#EBEBEB'/></g></svg>";

      /// <remarks>#0: fill:#ffffff</remarks>
      /// <remarks>#1: fill:#242424</remarks>
      /// <remarks>#2: fill:#c4c4c4</remarks>
      /// <remarks>#3: fill:#292929</remarks>
      private const string Image_GrayDark = "<svg ti:v='1' width='16' height='16' viewBox='0,0,16,16' xmlns='http://www.w3.org/2000/svg' xmlns:ti='urn:schemas-jetbrains-com:tisvg'><g><path fill-rule='evenodd' d='M0,0L16,0L16,16L0,16Z' fill='#FFFFFF' opacity='0'/><path fill-rule='evenodd' d='M16,8C16,12.418999999999983,12.418,16,8,16C3.5820000000000007,16,0,12.418999999999983,0,8C0,3.5809999999999889,3.5820000000000007,0,8,0C12.418,0,16,3.5809999999999889,16,8Z' fill='#242424'/><path fill-rule='evenodd' d='M15,8C15,11.865000000000009,11.865000000000002,15,8,15C4.134999999999998,15,1,11.865000000000009,1,8C1,4.1349999999999909,4.134999999999998,1,8,1C11.865000000000002,1,15,4.1349999999999909,15,8Z' fill='#C4C4C4'/><path fill-rule='evenodd' d='M12.168,5.2450000000000045L5.2460000000000022,12.168999999999983C6.0360000000000014,12.690999999999974,6.9799999999999969,13,8,13C10.762,13,13,10.762,13,8C13,6.9809999999999945,12.691000000000003,6.0360000000000014,12.168,5.2450000000000045ZM3.8320000000000007,10.754999999999995C3.3089999999999975,9.9639999999999986,3,9.018,3,8C3,5.2379999999999995,5.2379999999999995,3,8,3C9.0200000000000031,3,9.9639999999999986,3.3079999999999927,10.753999999999998,3.8309999999999889L3.8320000000000007,10.754999999999995Z' fill='#292929'/></g></svg>";
    }
  }
}

/*
 * Two plain data holders: a search item with its selection flag, texts, image, layout rectangles
 * and category and group tags, and a position record that starts in an unknown state.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace BraraVan {
public class CMIdxSearchItem {

  public bool Selected = false;
  public string ItemText = "";
  public string ExtText = "";
  public string ItemTip = "";
  public Image image;
  /// <summary>
  /// All four rectangles start empty at the origin until assigned.
  /// </summary>
  public RectangleF Rect = new RectangleF(0, 0, 0, 0);
  public RectangleF IconRect = new RectangleF(0, 0, 0, 0);
  public RectangleF TextRect = new RectangleF(0, 0, 0, 0);
  public RectangleF ExtRect = new RectangleF(0, 0, 0, 0);
  public CMIdxSearchItemCategory Category;
  public CMIdxSearchItemGroup Group;
}

public class CMIdxSearchPosition {

  public CMIdxSearchItemCategory category;
  public CMIdxSearchItemGroup group;
  public int lineIndex;
  public CMIdxSearchLinePart linePart;
  public bool validPart;

  /// <summary>
  /// Every field starts as an unknown marker; lineIndex is -1 and validPart is false.
  /// </summary>
  public CMIdxSearchPosition() {
    category = CMIdxSearchItemCategory.ISC_UNKNOWN;
    group = CMIdxSearchItemGroup.ISG_UNKNOWN;
    lineIndex = -1;
    linePart = CMIdxSearchLinePart.ISP_UNKNOWN;
    validPart = false;
  }
}
} // namespace BraraVan

// Stand-in for a SharePoint web part zone and its tool pane. Mono's WebPart cannot render its own frame,
// and Mono's System.Web has no WebPartManager or EditorZone, so this zone renders each part's children,
// as a zone's chrome does, and below them the part's editor parts, each given its part to edit as an
// EditorZone would.
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace Host
{
    public class Zone : Control
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            foreach (WebPart part in Controls.OfType<WebPart>().ToList())
            {
                foreach (EditorPart editor in ((IWebEditable)part).CreateEditorParts())
                {
                    // Mono's EditorPart.WebPartToEdit has no setter, and OnPreRender needs a zone.
                    SetField(editor, "webPartToEdit", part);
                    SetField(editor, "zone", this);
                    Controls.Add(editor);
                }
            }
        }

        private static void SetField(EditorPart editor, string name, object value)
        {
            typeof(EditorPart).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(editor, value);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            foreach (Control control in Controls)
            {
                Part part = control as Part;
                if (part == null)
                {
                    control.RenderControl(writer);
                }
                else if (part.Visible)
                {
                    if (part is EditorPart)
                        writer.Write("<h3>" + HttpUtility.HtmlEncode(part.Title) + "</h3>");
                    // Mono's Part hides its children behind an empty Controls of its own.
                    foreach (Control child in ((Control)part).Controls)
                        child.RenderControl(writer);
                }
            }
        }
    }
}

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// A label in a menu panel.
    /// </summary>
    public class MenuStaticText : MenuWidget
    {
        public MenuStaticText()
            : base(0, "")
        {
        }

        public string Text { get; set; } = "";

        public override void Render(WidgetRenderArgs args)
        {
            DrawText(args.Canvas.Graphics, Text, Bounds);
        }
    }
}

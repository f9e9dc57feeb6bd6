/*
 * A frame that shows a title string in its child node named SimpleText, which it finds through a
 * NodeReference and uses only if that child implements IText.
 */
using Lime;

namespace Robot.Layer3.Common.CutscenesSystem.Dialog
{
    [TangerineRegisterNode]
    [TangerineMenuPath("Custom/Cut Scenes/")]
    public class DialogFormTitleNameWidget :
        Cyvinix.Core1.Common.CitronLifeCycle.CitronBaseFrame
    {
        private readonly NodeReference<Widget> simpleTextRef = new NodeReference<Widget>("SimpleText");
        private string titleName = "";

        private IText SimpleText => simpleTextRef.GetNode(this) as IText;

        public string TitleName {
            get => titleName;
            set {
                if (titleName == value) return;
                titleName = value;
                // Without such a child, only the field changes. Setting the same value again
                // returns early, so the text is not pushed to the child then either.
                if (SimpleText != null) SimpleText.Text = titleName;
            }
        }

        public DialogFormTitleNameWidget()
        {
        }

        public DialogFormTitleNameWidget(Vector2 position) : base(position)
        {
        }
    }
}

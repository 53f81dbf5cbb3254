/*
 * Builds the OptionsWindow partial class from its markup when it is constructed.
 */
namespace TextCompare
{
    public sealed partial class OptionsWindow
    {
        public OptionsWindow()
        {
            InitializeComponent();
        }
    }
}

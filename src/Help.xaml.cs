/*
 * Builds the Help partial class from its markup when it is constructed.
 */
namespace TextCompare
{
    public sealed partial class Help
    {
        public Help()
        {
            InitializeComponent();
        }
    }
}

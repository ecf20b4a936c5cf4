// Stand-in for the DotNetProjects WPF toolkit (DotNetProjects.Layout.Toolkit): Accordion and
// AccordionItem, on ListBox and Expander. The selected item is the one expanded; expanding an
// item selects it and collapses the others.

namespace System.Windows.Controls
{
    public class Accordion : ListBox
    {
        public Accordion()
        {
            // Exactly one item is always open in this stub, unlike the toolkit's Accordion, which
            // also offers ZeroOrOne, OneOrMore and ZeroOrMore selection modes.
            SelectionMode = SelectionMode.Single;
            Loaded += (s, e) => { if (SelectedIndex < 0 && Items.Count > 0) SelectedIndex = 0; };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is AccordionItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AccordionItem();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            for (int i = 0; i < Items.Count; i++)
            {
                var item = ItemContainerGenerator.ContainerFromIndex(i) as AccordionItem;
                if (item != null)
                {
                    item.IsExpanded = i == SelectedIndex;
                }
            }
        }

        internal void ItemExpanded(AccordionItem item)
        {
            int index = ItemContainerGenerator.IndexFromContainer(item);
            if (index >= 0)
            {
                SelectedIndex = index;
            }
        }
    }

    public class AccordionItem : Expander
    {
        protected override void OnExpanded()
        {
            base.OnExpanded();
            var owner = ItemsControl.ItemsControlFromItemContainer(this) as Accordion;
            if (owner != null)
            {
                owner.ItemExpanded(this);
            }
        }
    }
}

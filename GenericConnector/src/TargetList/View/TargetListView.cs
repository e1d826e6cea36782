/*
 * List view whose rows are text cells bound to Name and Detail, with context actions chosen per
 * row by a template selector. Target rows get Delete and global default, connection header rows
 * get Delete only, and every other row gets no actions. While nobody handles DeleteRequested, no
 * row gets any actions. Each action only raises an event carrying the row item and leaves the work
 * to the page.
 */
using System;
using GenericConnector.Localization;
using GenericConnector.TargetList.ViewModel;
using Xamarin.Forms;

namespace GenericConnector.TargetList.View
{
    /// <summary>
    /// The list that shows target rows, selectable targets and store dialogs: a row's Name and
    /// Detail. While a page listens to DeleteRequested, connection and target rows get a Delete
    /// action, and target rows an action that toggles the global default.
    /// </summary>
    public class TargetListView : ListView
    {
        public TargetListView()
        {
            // Each template is built once, but each call of its factory makes a fresh cell with
            // its own menu items.
            var plain = new DataTemplate(() => CreateCell());
            var connection = new DataTemplate(() => CreateCell(CreateAction(StringResources.delete, item => DeleteRequested?.Invoke(this, item))));
            var target = new DataTemplate(() => CreateCell(
                CreateAction(StringResources.delete, item => DeleteRequested?.Invoke(this, item)),
                CreateAction(StringResources.global_default, item => DefaultToggled?.Invoke(this, (TargetListItemTarget)item))));
            ItemTemplate = new RowTemplateSelector(item =>
            {
                // Checked every time a template is chosen, so a list whose page never subscribes
                // shows plain rows throughout.
                if (DeleteRequested == null)
                    return plain;
                if (item is TargetListItemTarget)
                    return target;
                // Exact type test: the add-target and spacer rows derive from TargetListItem, so
                // an is test would give them Delete too.
                return item != null && item.GetType() == typeof(TargetListItem) ? connection : plain;
            });
        }

        public event EventHandler<TargetListItem> DeleteRequested;

        public event EventHandler<TargetListItemTarget> DefaultToggled;

        private static TextCell CreateCell(params MenuItem[] actions)
        {
            var cell = new TextCell();
            cell.SetBinding(TextCell.TextProperty, "Name");
            cell.SetBinding(TextCell.DetailProperty, "Detail");
            foreach (var action in actions)
            {
                cell.ContextActions.Add(action);
            }
            return cell;
        }

        private static MenuItem CreateAction(string text, Action<TargetListItem> action)
        {
            var item = new MenuItem { Text = text };
            // The menu item's binding context is the row item of its cell. It is cast back and
            // handed to the event, and the extra cast for the default action holds because that
            // action is only added to target rows.
            item.Clicked += (sender, e) => action((TargetListItem)((MenuItem)sender).BindingContext);
            return item;
        }

        /// <summary>
        /// Adapts a plain function from row item to template into a DataTemplateSelector.
        /// </summary>
        private class RowTemplateSelector : DataTemplateSelector
        {
            private readonly Func<object, DataTemplate> select;

            public RowTemplateSelector(Func<object, DataTemplate> select)
            {
                this.select = select;
            }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                return select(item);
            }
        }
    }
}

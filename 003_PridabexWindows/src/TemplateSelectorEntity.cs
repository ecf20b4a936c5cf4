/*
 * A dialog that lists the given file names for the user to pick from, with a constructor flag that
 * chooses single or multiple selection and shows or hides the select-all checkbox to match. On
 * accept, the non-empty string items selected are added to SelectedTemplates and DialogResult is
 * set to true.
 */
namespace Pridabex.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Documents;

    public partial class TemplateSelectorEntity
    {
        private readonly bool _allowMultipleSelection;

        /// <summary>
        /// Without the flag, multiple selection and the select-all checkbox are enabled.
        /// </summary>
        public TemplateSelectorEntity(List<string> files) : this(files, true)
        {
        }

        public TemplateSelectorEntity(List<string> files, bool allowMultipleSelection)
        {
            InitializeComponent();
            // The file list itself becomes the DataContext that the list's bindings read.
            grdTemplates.DataContext = files;
            SelectedTemplates = new List<string>();
            _allowMultipleSelection = allowMultipleSelection;

            if (allowMultipleSelection)
            {
                lstTemplates.SelectionMode = System.Windows.Controls.SelectionMode.Multiple;
                cbSelectAll.Visibility = Visibility.Visible;
                
            }
            else
            {
                lstTemplates.SelectionMode = System.Windows.Controls.SelectionMode.Single;
                cbSelectAll.Visibility = Visibility.Collapsed;
            }
        }

        public IList<string> SelectedTemplates
        {
            get;
            private set;
        }

        private void SelectAll(object sender, RoutedEventArgs e)
        {
            // Clearing first leaves every item selected exactly once.
            lstTemplates.SelectedItems.Clear();
            foreach (var item in lstTemplates.Items)
            {
                lstTemplates.SelectedItems.Add(item);
            }
        }

        private void UnSelectAll(object sender, RoutedEventArgs e)
        {
            lstTemplates.SelectedItems.Clear();
        }

        private void BtAceptarClick(object sender, EventArgs e)
        {
            // Non-string, null and empty entries are skipped.
            foreach (var item in lstTemplates.SelectedItems)
            {
                var file = item as string;
                if (file != null && !String.IsNullOrEmpty(file))
                {
                    SelectedTemplates.Add(file);
                }
            }
            // Setting DialogResult closes a window shown with ShowDialog and returns true to its
            // caller.
            DialogResult = true;
        }

        public Visibility IsSelectAllVisible
        {
            get
            {
                // Mirrors the checkbox visibility chosen in the constructor.
                if (_allowMultipleSelection)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
    }
}

/*
 * Builds a settings page whose menu comes from an XML string in configuration, turning each child
 * element into an ItemMenu that is shown in the page's SampleList with "Page" as the selected
 * value. The page and its menu are created on the first read of Content, and every other member
 * relies on that having happened. On activation and on a close that is not cancelled, the
 * controller finds the view model of the page the content frame is showing and calls Activate or
 * Desactivate on it. Whenever the menu's current item changes, the data context of the page in the
 * frame is disposed and cleared.
 */
using Pridabex.Windows.Config;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Source;
using Pridabex.Windows.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;

namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Controlador de página de Configuración de PridaBex
    /// </summary>
    internal class ConfiguracionController : BaseController
    {
        /// <summary>
        /// Set only by the Content getter; the methods below use it without a null check, so
        /// Content must have been read before they run.
        /// </summary>
        private Configuracion _content;
        private ICollectionView _menu;

        /// <summary>
        /// Configuracion Page
        /// </summary>
        public Configuracion Configuracion
        {
            get { return this.Content as Configuracion; }
        }

        /// <summary>
        /// Incializa el ConfiguracionController
        /// </summary>
        public ConfiguracionController()
        {
        }

        /// <summary>
        /// Activación inicial de Configuración
        /// </summary>
        /// <param name="data"></param>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);
            // The data dictionary is not passed on: the inner page's view model is always
            // activated with null.
            var vm = this.GetVMNavigable();

            if (vm != null)
            {
                vm.Activate(null);
            }
        }

        /// <summary>
        /// Cierre de página.
        /// </summary>
        /// <param name="e">cancel event.</param>
        protected override void OnClose(CancelEventArgs e)
        {
            base.OnClose(e);

            // The photo preview is stopped and the inner view model deactivated only when neither
            // the base close nor any handler cancelled the close.
            if (!e.Cancel)
            {
                Controls.Photo.StopPreviewCommand.Execute(null, null);
                var vm = this.GetVMNavigable();

                if (vm != null)
                {
                    vm.Desactivate(null);
                }
            }
        }

        /// <summary>
        /// Obtiene el IVMNavigable del Content
        /// </summary>
        /// <returns></returns>
        private IVMNavigable GetVMNavigable()
        {
            // Returns null when the frame holds nothing, holds an object that is not a
            // FrameworkElement, or holds one whose DataContext does not implement IVMNavigable.
            var pageContent = _content.ContentFrame.NavigationService.Content;

            if (pageContent is FrameworkElement)
            {
                return (pageContent as FrameworkElement).DataContext as IVMNavigable;
            }

            return null;
        }

        /// <summary>
        /// Inicializa vista
        /// </summary>
        private void InitView()
        {
            // Takes the document's second top-level node as the menu root, so the string needs one
            // node before it; a child element without a Page, Title or Image attribute makes the
            // indexer return null and InnerText throw.
            var nodes = new XmlDocument { InnerXml = Config.Config.MenuCe }.ChildNodes[1].ChildNodes.Cast<XmlNode>();
            var menus = nodes.Select(nodo =>
                                    new ItemMenu
                                    {
                                        Page = nodo.Attributes["Page"].InnerText,
                                        Title = nodo.Attributes["Title"].InnerText,
                                        Image = nodo.Attributes["Image"].InnerText
                                    }).ToList();

            _menu = CollectionViewSource.GetDefaultView(menus);
            // Subscribed before MoveCurrentToFirst, so the first selection also runs the handler.
            _menu.CurrentChanged += this._menu_CurrentChanged;

            _content.SampleList.SelectedValuePath = "Page";
            _content.SampleList.ItemsSource = _menu;
            _menu.MoveCurrentToFirst();
        }

        /// <summary>
        /// Cada vez que se cambia la página, se destruye el DataContext de la página anterior.
        /// </summary>
        private void _menu_CurrentChanged(object sender, EventArgs e)
        {
            var pageContent = _content.ContentFrame.NavigationService.Content;

            // DataContext is set to null even when it is not disposable, so the page no longer
            // holds the old view model.
            if (pageContent is FrameworkElement)
            {
                var disposable = (pageContent as FrameworkElement).DataContext as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }

                (pageContent as FrameworkElement).DataContext = null;
            }
        }

        /// <summary>
        /// Page content.
        /// </summary>
        public override Control Content
        {
            get
            {
                // _content is assigned before InitView, because InitView reads
                // _content.SampleList.
                if (_content == null)
                {
                    _content = new Configuracion();
                    this.InitView();
                }

                return _content;
            }
        }
    }
}

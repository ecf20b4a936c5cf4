/*
 * Saves an HTML template under a name chosen by the user in a shared template folder. The
 * constructor creates the folder if it is missing and lists the existing .html files by name; that
 * list feeds the list display and its visibility. The save command checks the name and asks before
 * overwriting an existing file. It then makes sure the placeholder marker is in the content,
 * writes the file and closes the dialog.
 */
using ixsaNex.Pridabex.Biz;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    internal class GuardarPlantillaViewModel : ViewModelBase
    {
        private bool? _blnIsDialogClose;
        private string _namePath;
        private string _plantillaXml;
        /// <summary>
        /// File names without the .html extension, read once in the constructor; files saved later
        /// are not added.
        /// </summary>
        private readonly List<string> _plantillasGuardadas;
        private ICommand _guardarPlantillaCommand;

        public GuardarPlantillaViewModel(string plantillaXml)
        {
            _namePath = string.Empty;
            _plantillaXml = plantillaXml;

            if (!Directory.Exists(Consts.COMMON_EMAIL_TEMPLATE_FILE))
            {
                Directory.CreateDirectory(Consts.COMMON_EMAIL_TEMPLATE_FILE);
            }

            // Only .html files are listed, matching the extension the save command writes.
            var files = Directory.GetFiles(Consts.COMMON_EMAIL_TEMPLATE_FILE, "*.html");
            _plantillasGuardadas = new List<string>();

            foreach (var file in files)
            {
                _plantillasGuardadas.Add(Path.GetFileNameWithoutExtension(file));
            }
        }

        public bool? IsDialogClose
        {
            get
            {
                return _blnIsDialogClose;
            }
            set
            {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        public string NamePath
        {
            get { return _namePath; }
            set
            {
                _namePath = value;
                OnPropertyChanged("NamePath");
            }
        }

        public List<string> PlantillasGuardadas
        {
            get { return _plantillasGuardadas; }
        }

        public Visibility ListaVisible
        {
            get
            {
                // Collapsed when the folder held no .html files at construction.
                if (PlantillasGuardadas.Count > 0)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public ICommand GuardarPlantillaCommand
        {
            get { return _guardarPlantillaCommand ?? (_guardarPlantillaCommand = new DelegateCommand(GuardarPlantillaCommandExecute)); }
        }

        /// <summary>
        /// Función que se ejerce al presionar el boton Ok, para guardar la plantilla.
        /// </summary>
        public void GuardarPlantillaCommandExecute()
        {
            // Stays false for an empty or invalid name or a declined overwrite, which keeps the
            // dialog open.
            var continueToSave = false;

            if (string.IsNullOrEmpty(_namePath))
            {
                MessageBoxPridaBex.Show("Debe indicar algún nombre", "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (_namePath.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                MessageBoxPridaBex.Show("El nombre no es válido para un archivo.", "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // Builds the same path as the write below, so this checks the exact file that
                // would be replaced.
                if (File.Exists(string.Format("{0}/{1}.html", Consts.COMMON_EMAIL_TEMPLATE_FILE, _namePath)))
                {
                    if (MessageBoxPridaBex.Show("Ya existe un archivo con este nombre, ¿desea sobreescribirlo?", "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                        MessageBoxResult.Yes)
                    {
                        continueToSave = true;
                    }
                }
                else
                {
                    continueToSave = true;
                }

                if (continueToSave)
                {
                    // Appends the {PlantillaXML} marker as its own paragraph when it is absent, so
                    // every saved file contains it. The field keeps the appended text, so a second
                    // save does not add it again.
                    if (!_plantillaXml.Contains("{PlantillaXML}"))
                    {
                        _plantillaXml = _plantillaXml + Environment.NewLine + "<P>{PlantillaXML}</P>";
                    }
                    File.WriteAllText(string.Format("{0}/{1}.html", Consts.COMMON_EMAIL_TEMPLATE_FILE, _namePath), _plantillaXml);
                }
            }

            if (continueToSave)
            {
                IsDialogClose = true;
            }
        }
    }
}

/*
 * Shows MahApps Metro message and input dialogs on a single main window. SetMetroWindow must be
 * called before any Show method, or each of them throws InvalidOperationException. Every dialog is
 * run through the window's CustomDispatch helper. The calls use ConfigureAwait(false), so code
 * after the await does not return to the caller's captured context.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Pridabex.Services.Client.Service.Abstract;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Pridabex.Services.Client.Service
{
    class MetroDialogService : IDialogService
    {
        private MetroWindow _main;
        /// <summary>
        /// Built once and reused by every ShowErrorAsync call: a single affirmative button with the
        /// given text and the accented colour scheme.
        /// </summary>
        private MetroDialogSettings _errorSettings;

        internal MetroDialogService()
        {
            _errorSettings = new MetroDialogSettings();
            _errorSettings.AffirmativeButtonText = "Aceptar";
            _errorSettings.ColorScheme = MetroDialogColorScheme.Accented;
        }

        public void SetMetroWindow(MetroWindow main)
        {
            _main = main;
        }

        /// <summary>
        /// Completes when the user dismisses the dialog; the button result is discarded.
        /// </summary>
        public async Task ShowErrorAsync(string title, string message)
        {
            if (_main == null)
                throw new InvalidOperationException("Se debe llamar a SetMetroWindow para establecer el formulario principal");

            await _main.CustomDispatch(() =>
            {
                return DialogManager.ShowMessageAsync(_main, title, message,
                    MessageDialogStyle.Affirmative, _errorSettings);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the text from DialogManager.ShowInputAsync; settings is passed through
        /// unchanged, including null.
        /// </summary>
        public async Task<string> ShowInputAsync(string title, string message, MetroDialogSettings settings = null)
        {
            if (_main == null)
                throw new InvalidOperationException("Se debe llamar a SetMetroWindow para establecer el formulario principal");

            return await _main.CustomDispatch(() =>
            {
                return DialogManager.ShowInputAsync(_main, title, message, settings);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The caller chooses the buttons through style and receives the pressed result.
        /// </summary>
        public async Task<MessageDialogResult> ShowMessageAsync(string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            if (_main == null)
                throw new InvalidOperationException("Se debe llamar a SetMetroWindow para establecer el formulario principal");

            return await _main.CustomDispatch(() =>
            {
                return DialogManager.ShowMessageAsync(_main, title, message, style, settings);
            }).ConfigureAwait(false);
        }
    }
}

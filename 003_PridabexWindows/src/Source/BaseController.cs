/*
 * Provides the base for screen controllers, whose public Init, Activate and Close calls forward to
 * protected virtual OnInit, OnActivate and OnClose hooks that subclasses override. Init brackets
 * OnInit with the Initializing and Initialized flags, and a logger is created on first use and
 * then reused. By default a controller has no content, wants no preview input, allows closing and
 * ignores all input.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pridabex.Windows.Source
{
    internal class BaseController
    {
        #region variables

        private bool _initializing;
        private bool _initialized;
        
        /// <summary>
        /// Must be set before Log is first read, because the logger is cached and later changes to
        /// this name are ignored.
        /// </summary>
        protected string LOG_NAME = string.Empty;

        private NLog.Logger _logger;
        protected NLog.Logger Log
        {
            get
            {
                // With no name set, the logger is named after the runtime subclass type, so each
                // derived controller logs under its own type.
                if (_logger == null)
                {
                    if (string.IsNullOrEmpty(LOG_NAME))
                        _logger = Pridabex.Biz.Logging.NLogLogger.GetLogger(this.GetType());
                    else
                        _logger = Pridabex.Biz.Logging.NLogLogger.GetLogger(LOG_NAME);
                }       
                return _logger;
            }
        }

        #endregion

        #region .ctor

        public BaseController()
        {
            _initialized = false;
        }

        #endregion
        
        #region pulic api

        public bool Initializing
        {
            get { return _initializing; }
        }

        public bool Initialized
        {
            get { return _initialized; }
        }

        public virtual System.Windows.Controls.Control Content
        {
            get { return null; }
        }

        public virtual bool NeedPreviewInput
        {
            get { return false; }
        }

        public virtual void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            
        }

        public virtual void OnPreviewTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {
            
        }

        public virtual void OnDirectTextInput(string str)
        {
            
        }

        public virtual void OnDirectTextInput(IList<System.Windows.Input.Key> keys)
        {
            
        }

        public void Init(Dictionary<string, object> data)
        {
            // Initializing is true only while OnInit runs; if OnInit throws, the flags stay as
            // they are, with Initializing true and Initialized false.
            _initializing = true;
            OnInit(data);
            _initializing = false;
            _initialized = true;
        }

        public void Activate(Dictionary<string, object> data)
        {
            // Activate changes no flags and does not check Initialized, so it can run before or
            // without Init.
            OnActivate(data);
        }

        public virtual bool AllowClose
        {
            get { return true; }
        }

        public bool Close()
        {
            // Cancel starts false, so Close returns true unless an OnClose override sets e.Cancel;
            // AllowClose is not consulted here.
            var e = new CancelEventArgs(false);
            OnClose(e);
            return !e.Cancel;
        }

        #endregion

        #region protected

        protected virtual void OnClose(CancelEventArgs e) { }
        protected virtual void OnInit(Dictionary<string, object> data) { }
        protected virtual void OnActivate(Dictionary<string, object> data){}

        #endregion
    }
}

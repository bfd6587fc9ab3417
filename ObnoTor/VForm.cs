/*
 * A base window that stays fully transparent until it is shown, loads plugin addons while loading,
 * and coordinates closing with the windows it owns. The constructor sets base.Opacity to 0, and
 * the Shown handler (or ForceVisible) applies the stored Opacity. Closing asks every owned VForm,
 * depth first, whether it holds unsaved changes, lets the ControlFermeture handlers decide last,
 * then marks each descendant ForceClose so it closes without asking again. Keys go first to the
 * static CodeTouches, and F12 combinations raise the static screenshot or support events. The
 * Closed handler re-enables the owner and clears the plugin arrays, so the next load builds them
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VegaControl;
using TemplateObjet;
using logger;
using Parametre;
using LoadResources;
using ObnoTor.FormFlottante;
using PlugIns;

namespace ObnoTor
{
    public class VForm : ThemeForm
    {
        private const Boolean __TOOLBOX_NEAR_MOUSE = true;

        #region Implémentation lors de la saisie automatique
        /// <summary>
        /// Set in the Deactivate handler to whatever Form.ActiveForm returns at that moment, and
        /// cleared in the Closed handler.
        /// </summary>
        private System.Windows.Forms.Form _DeactiveForm;
        /// <summary>
        /// Guards the Closed handler so its cleanup runs only once per instance; it is never reset.
        /// </summary>
        private Boolean _Fermeture;
        /// <summary>
        /// Control to focus later. The Activated, EnabledChanged and VisibleChanged handlers each
        /// try to focus it, and they clear it only when Focus succeeds while the form is enabled
        /// and visible.
        /// </summary>
        private Control _FocusControl;
        /// <summary>
        /// Static and shared by all VForm instances. When it is set and ActiverClavier is true,
        /// both key hooks pass keys to PressKeys first, and a true result consumes the key.
        /// </summary>
        public static CodeTouches CodeTouches;

        //
        //Evenement lors de la prise de screenshot
        public static event System.EventHandler ScreenshotGeneralEvent;

        //
        //Evenement lors de la prise de screenshot
        public static event System.EventHandler SupportGeneralEvent;

        /// <summary>
        /// Raised by the Closed handler before the owner is re-enabled. The owner is re-enabled
        /// even if a handler throws, and the event is set to null afterwards.
        /// </summary>
        [Category("Close"),
        Browsable(true),
        Description("Retourne ou définit l\'événement se produisant après la réactivation de la fenêtre mère")]
        public event EventHandler ApresParentReactive;

        //
        //Evenement lors de la fermeture de la forme
        [Browsable(true),
        Category("Close"),
        Description("Contrôle la fermeture de la fenêtre")]
        public event FormClosingEventHandler ControlFermeture;

        //
        //Indique si la fenêtre peut être visible 
        [DefaultValue(true),
        Category("Comportement"),
        Browsable(true),
        Description("Active l\'affichage de la fenêtre a son ouverture")] //'
        public bool AutoVisible
        {
            // When false, the Shown handler leaves base.Opacity at 0, so the window stays
            // invisible until ForceVisible is called.
            get { return _AutoVisible; }
            set { _AutoVisible = value; }
        }

        //
        //Indique si la fenêtre doit être masquée lors d'une déconnexion de l'utilisateur
        [Category("Comportement"),
        Browsable(true),
        Description("Indique si la fenêtre doit être masquée lors de la déconnexion de l\'utilisateur")] //'
        public bool MustBeHidden
        {
            get { return _MustBeHiddenWhenDisconnect; }
            set { _MustBeHiddenWhenDisconnect = value; }
        }

        //
        //Indique si la fenêtre peut gérer des claviers relégendables
        [DefaultValue(true),
        Category("Comportement"),
        Browsable(true),
        Description("Active ou désactive la gestion des claviers relégendables")] //'
        public bool ActiverClavier
        {
            // When false, both ProcessKeyPreview and ProcessCmdKey skip CodeTouches.
            get { return _ActiverClavier; }
            set { _ActiverClavier = value; }
        }

        //
        //Contrôle qui possède le focus de la forme
        [Category("Comportement"),
        Browsable(false)]
        public Control FocusControl
        {
            get { return this._FocusControl; }
            set { this._FocusControl = value; }
        }

        //
        //Fenêtre désactivée (dans le cas d'une saisie automatique)
        [Browsable(false)]
        public System.Windows.Forms.Form DeactiveForm { get { return _DeactiveForm; } }

        /// <summary>
        /// Closes each owned VForm, and through recursion all of its descendants, with Closed set
        /// to true. Owned forms that are not VForm are left alone. It then sets ForceClose on this
        /// form and closes it only when Closed is true. With ForceClose set, the Closing handler
        /// returns early and AskForCanClose returns true, so no descendant asks about unsaved
        /// changes a second time.
        /// </summary>
        private void CloseWindowAndChilds(Boolean Closed)
        {
            List<VForm> liste = new List<VForm>();
            foreach (System.Windows.Forms.Form f in base.OwnedForms)
            {
                if (f is VForm)
                {
                    liste.Add((VForm)f);
                }
            }

            foreach (VForm v in liste)
            {
                v.CloseWindowAndChilds(true);
            }
            this.ForceClose = true;
            if (Closed) { base.Close(); }
        }

        /// <summary>
        /// Used from the Closing handler, where this form is already closing. Only the descendants
        /// are closed; this form just gets ForceClose.
        /// </summary>
        private void CloseWindowAndChilds()
        {
            this.CloseWindowAndChilds(false);
        }

        //
        //Questionne la fenêtre et ses enfants pour vérifier si la fenêtre peut être refermée
        private Boolean AskForCanClose()
        {
            // Depth first: a false answer from any owned VForm at any depth stops the walk. This
            // form's own ContainHasBeenModified is checked only after all of them agree. For
            // example, if a grandchild reports changes, the whole chain returns false and the
            // prompt appears.
            if (this.ForceClose) { return true;  }
            foreach (System.Windows.Forms.Form f in base.OwnedForms)
            {
                if ((f is VForm))
                {
                    if (!((VForm)f).AskForCanClose()) { return false; }
                }
            }
            return !ContainHasBeenModified();
        }

        //
        //Indique si la fenêtre a été modifiée
        protected virtual Boolean ContainHasBeenModified()
        {
            // Subclasses override this to report unsaved data. A true result makes the Closing
            // handler show the confirmation prompt.
            return false;
        }
        #endregion

        //## Implémentations issues de la vForm non connectée

        #region Implementation
        private bool _IsShown = false;
        /// <summary>
        /// Set to true by the Shown handler and never reset here.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsShown
        {
            get { return this._IsShown; }
        }

        private bool _IsLoad = false;
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsLoad
        {
            get { return this._IsLoad; }
        }

        private DateTime _CreationTime;

        private bool _AutoVisible = true;
        private bool _ActiverClavier = true;

        #region Variables privées

        /// <summary>
        /// Target opacity. base.Opacity stays 0 until the Shown handler or ForceVisible copies this
        /// value into it.
        /// </summary>
        private double _Opacity = 1;

        #endregion

        #region Double Opacity
        [Description("Opacité en mode fenêtre"),
         Category("Apparence"),
         DefaultValue("100 %"),
         Browsable(true),
         TypeConverter(typeof(PourcentageConverter))]
        public double Opacity
        {
            get { return this._Opacity; }
            set
            {
                // Values outside 0..1 and unchanged values are ignored. The base is updated only
                // when base.Opacity is already non-zero. For example, setting 0.8 before the
                // window is shown only stores it, and the Shown handler applies 0.8 later. Once
                // base.Opacity is 0, new values are stored but not applied.
                if ((this._Opacity != value) && (value >= 0) && (value <= 1))
                {
                    this._Opacity = value;
                    if (base.Opacity != 0) { base.Opacity = value; }
                }
            }
        }
        #endregion


        /// <summary>
        /// One tooltip per instance. The Closed handler calls RemoveAll on it.
        /// </summary>
        public VTooltip vToolTip = new VTooltip();

        internal bool _MustBeHiddenWhenDisconnect = true;
        /// <summary>
        /// When false, the F12 combinations are still consumed, but no event is raised.
        /// </summary>
        public Boolean bCanBeScreenshoot = true;

        /// <summary>
        /// The handlers are attached only when Params.DesignMode is false, so in the designer none
        /// of the behaviour below runs.
        /// </summary>
        public VForm()
        {
            _CreationTime = DateTime.Now;

            this.InitializeComponent();

            // Keeps the window invisible while it builds and lays out. The Shown handler restores
            // _Opacity.
            base.Opacity = 0;

            if (!Parametre.Params.DesignMode)
            {
                this.Deactivate += VForm_Deactivate;
                this.EnabledChanged += this.VForm_EnabledChanged;
                this.Closed += this.VForm_Closed;
                this.Shown += this.VForm_Shown;
                this.Activated += this.VForm_Activated;
                this.Layout += this.VForm_Layout;
                this.VisibleChanged += this.VForm_VisibleChanged;
                this.Closing += VForm_Closing;
            }
        }
        #endregion

        #region Extensions pour les PlugIns
            
        /// <summary>
        /// Filled together by ConstructPluginsAddons. Null means they are not built yet. The Closed
        /// handler sets them back to null.
        /// </summary>
        private PlugIns.PluginEntry[] _LoadedPluginEntries;
        private object[] _LoadedAddons;
            
        private bool _AuthorizePlugins = true;
        [Description("Autoriser ou non l'ajout de plugin à cette fenêtre")]
        [Category("Comportement")]
        [Browsable(true)]
        public bool AuthorizePlugin 
        {
            get
            {
                return _AuthorizePlugins;
            }
            set
            {
                _AuthorizePlugins = value;
            }
        }

        /// <summary>
        /// Meant for windows whose AutoVisible is false. It relies on the Visible property below,
        /// which reports false while opacity is 0. In that case it sets base.Visible to true;
        /// otherwise it raises VisibleChanged again. In both cases base.Opacity receives the stored
        /// _Opacity.
        /// </summary>
        public void ForceVisible()
        {
            if (!Visible)
            {
                Visible = true;
            }
            else
            {
                // get the Shown event triggered... NASTY
                OnVisibleChanged(EventArgs.Empty);
            }
            // restore opacity
            base.Opacity = _Opacity;
        }

        /// <summary>
        /// Hides Form.Visible. The getter returns false while base.Opacity is 0, so a shown but
        /// transparent window counts as not visible. Code that reads Visible through a Form or
        /// Control reference gets the base property instead.
        /// </summary>
        new public bool Visible
        {
            get
            {
                if (base.Opacity == 0)
                    return false;
                return base.Visible;
            }

            set
            {
                base.Visible = value;
            }
        }

        // chargement des addons
        // il est OBLIGATOIRE de lire les plugins lors du chargement
        // de la fenetre et PAS lors du constructeur car celui ci est appelé
        // par windows quand on concoit la fenêtre
        protected override void OnLoad(EventArgs e)
        {
            // In design mode base.OnLoad is not called, so Load handlers do not run there. The
            // owner's AppStarting cursor is reset by the Shown or Closing handler. Plugins are
            // built before base.OnLoad, so Load handlers already see them.
            if (!Params.DesignMode)
            {
                if (Owner != null) 
                { 
                    Owner.Cursor = System.Windows.Forms.Cursors.AppStarting; 
                }

                ConstructPluginsAddons();

                base.OnLoad(e);
            }
        }

        #region Methods

        /// <summary>
        /// Returns the list of plugins loaded by this window (founded by type)
        /// </summary>
        public PlugIns.PluginEntry[] LoadedPluginEntries
        {
            get { return _LoadedPluginEntries; }
        }

        /// <summary>
        /// Returns the list of addons instanced
        /// </summary>
        public object[] LoadedAddons
        {
            get { return _LoadedAddons; }
        }

        // returns the name wich ll be usd to look for plugins on WindowLink
        protected virtual string GetNameForPlugin()
        {
            // The full name of the runtime type, namespace included. Overrides can make several
            // window types share one set of addons.
            return this.GetType().ToString();
        }

        /// <summary>
        /// Runs only once per load cycle, because LoadedAddons becomes non-null. It is called from
        /// OnLoad and ShowDialog(VForm). The manager comes from PluginEntry's parent plugin when
        /// PluginEntry is set, otherwise from DefaultManager.
        /// </summary>
        public void ConstructPluginsAddons()
        {
            if (LoadedAddons != null)
                return;

            try
            {
                PluginManager manager = null;

                if (PluginEntry != null)
                {
                    manager = PluginEntry.ParentPlugin.Manager;
                }
                else
                {
                    manager = PluginManager.DefaultManager;
                }

                if (_AuthorizePlugins && manager != null)
                {
                    // Remembers the container found for the previous tab addon. Consecutive addons
                    // that target the same container name then skip the recursive Controls.Find.
                    ConteneurTabForm lastConteneur = null;
                    _LoadedPluginEntries = manager.GetAddonsForWindow(GetNameForPlugin());
                    _LoadedAddons = new object[_LoadedPluginEntries.Length];

                    int pos = 0;
                    if (_LoadedPluginEntries.Length > 0)
                    {
                        foreach (PlugIns.PluginEntry entry in _LoadedPluginEntries)
                        {
                            // Every entry is cast to PluginWindowsAddon and instanced with
                            // Activator.CreateInstance on CallEntry. Each instance is stored at
                            // the next position, whether or not it is placed anywhere.
                            PluginWindowsAddon addon = (PluginWindowsAddon)entry;
                            object o = Activator.CreateInstance(addon.CallEntry);
                            _LoadedAddons[pos++] = o;

                            // A tab addon's instance must be a TabForm. Its container is searched
                            // by name among all descendant controls, and only the first match is
                            // used, and only if it is a ConteneurTabForm; otherwise the tab is
                            // kept in LoadedAddons but not inserted. Adding to TabForms runs
                            // TabForms.OnInsert, which sets the page's ConteneurTabForm and calls
                            // Encrage.
                            if (addon is PluginWindowsAddonTab)
                            {
                                TabForm tabControl = (TabForm)o;
                                PluginWindowsAddonTab tabAddon = (PluginWindowsAddonTab)addon;
                                if (lastConteneur != null && lastConteneur.Name == tabAddon.ContainerName)
                                {
                                    lastConteneur.TabForms.Add(tabControl);
                                    tabControl.OnPluginInserted(this);
                                }
                                else
                                {
                                    Control[] found = Controls.Find(tabAddon.ContainerName, true);
                                    if (found.Length > 0 && found[0] is ConteneurTabForm)
                                    {
                                        lastConteneur = found[0] as ConteneurTabForm;
                                        lastConteneur.TabForms.Add(tabControl);
                                        tabControl.OnPluginInserted(this);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            finally
            {
                // The finally block leaves both arrays non-null even when plugins are disallowed,
                // no manager exists, or an exception escapes. As a result the method will not run
                // again until the Closed handler clears them.
                if (_LoadedAddons == null)
                    _LoadedAddons = new object[0];

                if (_LoadedPluginEntries == null)
                    _LoadedPluginEntries = new PlugIns.PluginEntry[0];
            }
        }
        #endregion

        #endregion

        #region Overrides

        /// <summary>
        /// Runs its cleanup once, guarded by _Fermeture, and logs exceptions instead of rethrowing
        /// them.
        /// </summary>
        private void VForm_Closed(object sender, EventArgs e)
        {
            if (!this._Fermeture)
            {
                this._Fermeture = true;

                try
                {
                    if (!Parametre.Params.DesignMode)
                    {
                        System.Windows.Forms.Form o_Parent = this.Owner;
                        if (o_Parent != null)
                        {
                            try
                            {
                                // The owner disabled by ShowOwned is re-enabled and activated in
                                // finally, so a throwing ApresParentReactive handler cannot leave
                                // it disabled.
                                if (this.ApresParentReactive != null) { this.ApresParentReactive(this, System.EventArgs.Empty); }
                            }
                            finally
                            {
                                o_Parent.Enabled = true;
                                o_Parent.Activate();
                            }
                        }
                        this._LoadedAddons = null;  // fix a problem where closing a window and opening it back would not relaod new plugins
                        this._LoadedPluginEntries = null;

                        this.ApresParentReactive = null;
                        this.Owner = null;
                        this._DeactiveForm = null;
                        this.Menu = null;
                        this.vToolTip.RemoveAll();
                        this._FocusControl = null;
				    }
                }
                catch (Exception ex)
                {
                    ULog.AppLog.Error(ex);
                }
            }
        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Obsolete with error set to true turns any call made through a VForm-typed reference into
        /// a compile error. A call through a Form reference still reaches Form.ShowDialog.
        /// </summary>
        [Obsolete("Utilisez VForm plutôt que Form pour vos fenêtres !", true)]
        public new DialogResult ShowDialog(System.Windows.Forms.IWin32Window myWin)
        {
            throw new Exception("Utilisez VForm plutôt que Form !");
        }

        /// <summary>
        /// Builds the addons before the modal loop. OnLoad's later call is then a no-op. The dialog
        /// is shown through base.ShowDialog without an owner argument.
        /// </summary>
        public DialogResult ShowDialog(VForm myParent)
        {
            ConstructPluginsAddons();
            return base.ShowDialog();
        }


        /// <summary>
        /// Closes all descendant VForms and this form with ForceClose set, so no unsaved-changes
        /// prompt appears and ControlFermeture is not raised.
        /// </summary>
        public void Kill() { this.CloseWindowAndChilds(true); }
        #endregion
              
        #region Gestion de la fermeture des fenêtres enfants
        //
        //Empêche la fermeture de la forme si certains controles de la forme ont changés de valeur
        public bool ForceClose = false;
        /// <summary>
        /// If ForceClose is already set, only the owner's cursor is reset and the close goes ahead.
        /// </summary>
        private void VForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!Parametre.Params.DesignMode)
            {
                if (this.Owner != null) { this.Owner.Cursor = System.Windows.Forms.Cursors.Default; }

                if (this.ForceClose) { return; }

                //
                //Recherche les fenêtres superposées insérées
                // When there are unsaved changes the user can still agree to close. The
                // ControlFermeture handlers then get the last word through Cancel, which starts
                // true when the user refused.
                Boolean canClose = AskForCanClose();

                if (!canClose && (System.Windows.Forms.MessageBox.Show(this, (LoadResources.LoadPack.Translate("Vous avez modifié des données ! Si vous annulez maintenant, vous allez perdre ces modifications. Souhaitez-vous continuer ?")), (LoadResources.LoadPack.Translate("Attention !")), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes))
                {
                    canClose = true;
                }

                // Example: a child reports changes and the user answers No, so Cancel starts as
                // true. A ControlFermeture handler that sets it to false still lets the window
                // close; after a Yes, a handler can set it to true to veto the close.
                System.Windows.Forms.FormClosingEventArgs f = new System.Windows.Forms.FormClosingEventArgs(System.Windows.Forms.CloseReason.None, !canClose);

                if (this.ControlFermeture != null) { this.ControlFermeture(this, f); }
                canClose = !f.Cancel;

                if (canClose)
                {
                    // This form is already closing, so only its descendants are closed here, each
                    // with ForceClose set.
                    CloseWindowAndChilds();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region Gestion du clavier
        /// <summary>
        /// Only messages numbered 258 are offered to CodeTouches, with WParam read as a character.
        /// A true result consumes the message.
        /// </summary>
        protected override bool ProcessKeyPreview(ref System.Windows.Forms.Message m)
        {
            if (!Parametre.Params.DesignMode)
            {
                if (CodeTouches != null && this._ActiverClavier && m.Msg == 258 && CodeTouches.PressKeys((char)(int)m.WParam))
                {
                    return true;
                }
            }

            return base.ProcessKeyPreview(ref m);
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            if (!Parametre.Params.DesignMode)
            {
                // Masking with Keys.KeyCode drops the modifier bits, so modifiers are read
                // separately from Control.ModifierKeys.
                Keys keyCode = (Keys)(msg.WParam.ToInt32() & (int)Keys.KeyCode);

                // Shift is tested before Alt, so Shift+Alt+F12 raises SupportGeneralEvent. Plain
                // F12 sends the main window as the sender. Every F12 branch returns true, so F12
                // never reaches the base class.
                if (keyCode == Keys.F12)
                {
                    if ((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) !=0)
                    {
                        if (bCanBeScreenshoot)
                        {
                            if (SupportGeneralEvent != null)
                            {
                                SupportGeneralEvent(this, null);
                            }
                        }
                        return true;
                    }
                    else if ((System.Windows.Forms.Control.ModifierKeys & Keys.Alt) != 0)
                    {
                        if (bCanBeScreenshoot)
                        {
                            if (ScreenshotGeneralEvent != null)
                            {
                                ScreenshotGeneralEvent(this, null);
                            }
                        }
                        return true;
                    }
                    else
                    {
                      
                        if (bCanBeScreenshoot)
                        {
                            if (ScreenshotGeneralEvent != null)
                            {
                                ScreenshotGeneralEvent(WindowsManager.Manager.MainWindow, null);
                            }
                        }

                        return true;
                    }
                }
                else
                {
                    if (!Parametre.Params.DesignMode && CodeTouches != null && this._ActiverClavier)
                    {
                        if (CodeTouches.PressKeys((char)(int)keyData))
                        {
                            return true;
                        }
                    }

                    // Escape closes the window only when no CancelButton is set. Close goes
                    // through the Closing handler, so the unsaved-changes check still applies.
                    if (this.CancelButton == null)
                    {
                        if (keyCode == Keys.Escape)
                        {
                            this.Close();
                            return true;
                        }
                    }
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Gestion de l'affichage modal de la fenêtre
        /// <summary>
        /// Non-modal, but the owner is disabled. The Closed handler re-enables and activates it.
        /// Example: a list window opens an editor with ShowOwned, and the list stays disabled until
        /// the editor closes.
        /// </summary>
        public virtual void ShowOwned()
        {
            if (this.Owner != null) { this.Owner.Enabled = false; }
            this.Show();
        }

        public virtual void ShowOwned(Form Owner)
        {
            this.Owner = Owner;
            if (this.Owner != null) { this.Owner.Enabled = false; }
            this.Show();
        }

        /// <summary>
        /// Hides Form.Show so subclasses can override it. Calls through a Form reference bypass
        /// this method.
        /// </summary>
        public virtual new void Show()
        {
            base.Show();
        }

        public virtual new void Show(System.Windows.Forms.IWin32Window Owner)
        {
            base.Show(Owner);
        }

        public virtual new DialogResult ShowDialog()
        {
            return base.ShowDialog();
        }
        #endregion

        #region Gestion de deplacement du focus

        /// <summary>
        /// Walks the direct children in order and returns the first focused control found beneath
        /// any of them, or null when none has focus.
        /// </summary>
        public Control GetChildFocus()
        {
            Control result;
            foreach (Control c in this.Controls)
            {
                result = GetChildFocus(c);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public Control GetChildFocus(Control Control)
        {
            // Returns the control itself when it has focus. Otherwise it descends only into
            // children whose ContainsFocus is true, so branches without focus are skipped.
            if (Control.Focused)
                return Control;

            Control result;
            foreach (Control c in Control.Controls)
            {
                if (c.Focused)
                {
                    return c;
                }
                else if (c.ContainsFocus)
                {
                    result = GetChildFocus(c);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }
        #endregion

        //
        //Fenetre a l'affichage
        private void VForm_Shown(object sender, System.EventArgs e)
        {
            // When AutoVisible is false, opacity stays 0, but IsShown is still set and the owner's
            // cursor is still reset.
            this._IsShown = true;
            if (this._AutoVisible)
            {
                this.Update();
                base.Opacity = this._Opacity;
                // A window shown minimized is set to Normal and then back to Minimized after its
                // opacity has been applied.
                if (this.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                {
                    this.WindowState = System.Windows.Forms.FormWindowState.Normal;
                    this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
                }
            }
            if (this.Owner != null) { this.Owner.Cursor = System.Windows.Forms.Cursors.Default; }
        }

        //
        //Fenêtre activée
        private void VForm_Activated(object sender, System.EventArgs e)
        {
            // Focus() runs only when the form is enabled and visible. Visible here is the hiding
            // property, so nothing is focused while opacity is 0.
            if (this._FocusControl != null)
            {
                if ((this.Enabled && this.Visible && this._FocusControl.Focus()))
                {
                    this._FocusControl = null;
                }
            }
        }

        private void VForm_EnabledChanged(object sender, System.EventArgs e)
        {
            if (this._FocusControl != null)
            {
                if ((this.Enabled && this.Visible && this._FocusControl.Focus()))
                {
                    this._FocusControl = null;
                }
            }
        }

        private void VForm_VisibleChanged(object sender, System.EventArgs e)
        {
            if (this._FocusControl != null)
            {
                if ((this.Enabled && this.Visible && this._FocusControl.Focus()))
                {
                    this._FocusControl = null;
                }
            }
        }
        
        /// <summary>
        /// Returns null when no menu is set. The cast fails if Menu holds another menu type.
        /// </summary>
        public virtual VMainMenu MainMenu { get { return (VMainMenu)this.Menu; } }
        /// <summary>
        /// Reacts only to Bounds changes of the form itself, and never on the main window. A
        /// maximized window without a menu takes the main window's MainMenu; a window that is not
        /// maximized loses its menu.
        /// </summary>
        private void VForm_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            if (e.AffectedProperty == "Bounds" && e.AffectedControl == this)
            {
                if (WindowsManager.Manager.MainWindow != this)
                {
                    if (this.WindowState == System.Windows.Forms.FormWindowState.Maximized && this.Menu == null)
                    {
                        this.PerformLayout();
                        try
                        {
                            this.Menu = ((VForm)WindowsManager.Manager.MainWindow).MainMenu;
                        }
                        finally
                        {
                            this.ResumeLayout();
                        }
                    }
                    else if (this.WindowState != System.Windows.Forms.FormWindowState.Maximized)
                    {
                        this.PerformLayout();
                        try
                        {
                            this.Menu = null;
                        }
                        finally
                        {
                            this.ResumeLayout();
                        }
                    }

                    // For windows other than VFormFlottante, minimizing hides the owner chain and
                    // any other state shows it again.
                    if (!(this is VFormFlottante))
                    {
                        if (this.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                        {
                            _ControlVisible(Owner, false);
                        }
                        else
                        {
                            _ControlVisible(Owner, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up through Owner and stops at null or at the main window, which is never hidden.
        /// Example: if the main window owns A, A owns B and B owns C, minimizing C hides B and A
        /// only.
        /// </summary>
        private void _ControlVisible(Form Parent, bool Visible)
        {
            if (Parent != null)
            {
                if (Parent != WindowsManager.Manager.MainWindow)
                {
                    Parent.Visible = Visible;
                    _ControlVisible(Parent.Owner, Visible);
                }
            }
        }
        private void VForm_Deactivate(object sender, System.EventArgs e)
        {
            _DeactiveForm = System.Windows.Forms.Form.ActiveForm;
        }

        /// <summary>
        /// Public shortcut to the protected ProcessTabKey(bool), moving focus forward.
        /// </summary>
        public void ProcessTabKey()
        {
            this.ProcessTabKey(true);
        }

        #region Integrated Toolboxes
        public delegate Control OpenToolboxControlEventHandler(Control existingControl);
        public delegate void OpenToolboxUpdateControlEventHandler(Control ctrl);
        /// <summary>
        /// Maps a toolbox name to its outer panel and is created on first use. The outer panel's
        /// first child is the scrolling container. That container holds the title bar at index 0
        /// and, when present, the content control at index 1, and OpenIntegratedToolbox depends on
        /// this layout.
        /// </summary>
        private Dictionary<string, Panel> _IntegratedToolboxes;

        /// <summary>
        /// A null name hides every toolbox; an unknown name is ignored. Panels are only hidden,
        /// never removed, so a later open reuses them with their content.
        /// </summary>
        public void CloseIntegratedToolbox(string toolboxName = null)
        {
            if (_IntegratedToolboxes == null)
                return;

            if (toolboxName == null)
            {
                foreach (Panel p in _IntegratedToolboxes.Values)
                {
                    p.Visible = false;
                }
            }
            else if (_IntegratedToolboxes.ContainsKey(toolboxName))
            {
                _IntegratedToolboxes[toolboxName].Visible = false;
            }
        }

        /// <summary>
        /// Builds the panel the first time a name is used, then lets the callback supply or keep
        /// the content, and finally shows the panel on the side of the form nearer the mouse.
        /// </summary>
        public void OpenIntegratedToolbox(string toolboxName, OpenToolboxControlEventHandler onControlCallback, OpenToolboxUpdateControlEventHandler onUpdateCallback = null)
        {
            const int ToolboxMargin = 8;

            if (_IntegratedToolboxes == null)
            {
                _IntegratedToolboxes = new Dictionary<string, Panel>();
            }

            Panel toolboxPanel = null;
            Panel toolboxContainerPanel = null;

            if (!_IntegratedToolboxes.ContainsKey(toolboxName))
            {
                toolboxPanel = new VPanel();
                // The control name comes from the count, for example "ITOOLBOX_2" for the third
                // toolbox. Lookup still uses toolboxName.
                toolboxPanel.Name = "ITOOLBOX_" + _IntegratedToolboxes.Count.ToString();
                toolboxPanel.Visible = false;
                toolboxPanel.BackColor = SystemColors.Control;
                toolboxPanel.Dock = DockStyle.Right;
                // The panel hides itself when focus leaves it, which is why it is focused after
                // being shown.
                toolboxPanel.Leave += (object snd, EventArgs e) =>
                {
                    toolboxPanel.Visible = false;
                };

                toolboxContainerPanel = new VPanelTools();
                toolboxContainerPanel.Dock = DockStyle.Right;
                toolboxContainerPanel.AutoScroll = true;
                toolboxPanel.Controls.Add(toolboxContainerPanel);

                VPanelTools vpanel = new VPanelTools();
                vpanel.DarkLevel = 50;
                vpanel.Height = 40;
                vpanel.Dock = DockStyle.Top;

                VLabel vlabel = new VLabel();
                vlabel.ForeColor = Color.White;
                vlabel.ColorFix = true;
                vlabel.Text = toolboxName;
                vlabel.Font = new Font(vlabel.Font.FontFamily, 9, FontStyle.Bold);
                vlabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                vlabel.Dock = DockStyle.Fill;
                vpanel.Controls.Add(vlabel);
                toolboxContainerPanel.Controls.Add(vpanel);

                // insert at begin of list
                SuspendLayout();
                try
                {
                    this.Controls.Add(toolboxPanel);
                    this.Controls.SetChildIndex(toolboxPanel, 0);
                }
                finally
                {
                    ResumeLayout();
                }


                _IntegratedToolboxes.Add(toolboxName, toolboxPanel);
            }
            else
            {
                toolboxPanel = _IntegratedToolboxes[toolboxName];
            }
            Control ctrlPrev = null;
            toolboxContainerPanel = toolboxPanel.Controls[0] as Panel;

            // The current content at index 1 is passed to the callback. Returning it unchanged
            // keeps it, returning another control replaces it, and returning null removes it.
            if (toolboxContainerPanel.Controls.Count > 1)
            {
                ctrlPrev = toolboxContainerPanel.Controls[1];
            }

            // update content of panel
            Control ctrl = onControlCallback(ctrlPrev);
            if (ctrl != ctrlPrev)
            {
                if (toolboxContainerPanel.Controls.Count > 1)
                {
                    toolboxContainerPanel.Controls.RemoveAt(1);
                }

                if (ctrl != null)
                {
                    // Example: a content control 200 wide gives a container 204 wide and an outer
                    // panel 212 wide. The control sits at (2, 40), below the 40-pixel title bar.
                    toolboxContainerPanel.Width = ctrl.Width + 4;
                    toolboxPanel.Width = toolboxContainerPanel.Width + ToolboxMargin;

                    ctrl.Left = 2;
                    ctrl.Top = 40;

                    toolboxContainerPanel.Controls.Add(ctrl);
                }
            }

            // Runs on every open, even when the content is unchanged or null.
            if (onUpdateCallback != null)
                onUpdateCallback(ctrl);

                // Mouse X in client coordinates picks the side. Example: with a form 800 wide, X =
                // 300 docks the panel Left and X = 500 docks it Right. A negative X also gives
                // Left. The container takes the same docking.
                Int32 mousepos = PointToClient(Cursor.Position).X;
                if (mousepos < 0 || mousepos > this.Width)
                    toolboxPanel.Dock = DockStyle.Right;

                toolboxPanel.Dock = mousepos < this.Width/2 ? DockStyle.Left : DockStyle.Right;
                toolboxContainerPanel.Dock = toolboxPanel.Dock;

            // Shown and focused on each open, so its Leave handler hides it as soon as focus moves
            // elsewhere.
            toolboxPanel.Visible = true;
            toolboxPanel.Focus();
        }
        #endregion
    }
}

/*
 * Lists the public methods of any object as designer verbs that a property grid can show and run.
 * A caller asks GetService for IMenuCommandService, gets the site itself and reads Verbs. Verbs is
 * built once by reflection over the component's public instance methods that carry
 * Browsable(true). Each verb keeps its MethodInfo, and one shared handler invokes that method on
 * the wrapped component with no arguments.
 */
namespace MeterFramework.Gui.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Reflection;

    using ValreNor;

    /// <summary>
    /// Designer verb that remembers which method it runs, so the one shared handler can find its
    /// target from the sender alone.
    /// </summary>
    internal class PropertyGridVerb : DesignerVerb
    {
        public PropertyGridVerb(string text, EventHandler handler, MethodInfo methodInfo)
            : base(text, handler)
        {
            VerbMethodInfo = methodInfo;
        }

        public MethodInfo VerbMethodInfo { get; private set; }
    }

    public class PropertyGridVerbSite : IMenuCommandService, ISite, IServiceProvider
    {
        protected object _Component;

        public PropertyGridVerbSite(object component)
        {
            _Component = component;
        }

        public void AddCommand(MenuCommand command)
        {
            throw new NotImplementedException();
        }

        public void AddVerb(DesignerVerb verb)
        {
            throw new NotImplementedException();
        }

        public MenuCommand FindCommand(CommandID commandID)
        {
            throw new NotImplementedException();
        }

        public bool GlobalInvoke(CommandID commandID)
        {
            throw new NotImplementedException();
        }

        public void RemoveCommand(MenuCommand command)
        {
            throw new NotImplementedException();
        }

        public void RemoveVerb(DesignerVerb verb)
        {
            throw new NotImplementedException();
        }

        public void ShowContextMenu(CommandID menuID, int x, int y)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Cache for Verbs; it stays null until the first read, and after that the same collection
        /// is returned every time.
        /// </summary>
        private DesignerVerbCollection _Verbs;

        /// <summary>
        /// Все верхниие функции, который можно вызвать по клике правой кнопкой мыши.
        /// </summary>
        public DesignerVerbCollection Verbs
        {
            get
            {
                if (_Verbs != null)
                    return _Verbs;

                _Verbs = new DesignerVerbCollection();

                foreach (var mi in _Component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    // A method is included only if it is marked Browsable(true). A method with no
                    // BrowsableAttribute, such as the inherited ToString or GetHashCode, is
                    // skipped, and so is one marked Browsable(false).
                    object[] attrs = mi.GetCustomAttributes(typeof(BrowsableAttribute), true);
                    if (attrs == null || attrs.Length == 0)
                        continue;

                    if (!(attrs[0] as BrowsableAttribute).Browsable)
                        continue;

                    string verbName = mi.Name;

                    attrs = mi.GetCustomAttributes(typeof(LocalizableAttribute), true);
                    // The name is localized only when the method is marked Localizable(true) and
                    // the component's type has a LocalizationResourceAttribute listing at least
                    // one resource type; otherwise the verb shows the bare method name.
                    if (attrs != null && attrs.Length > 0 && (attrs[0] as LocalizableAttribute).IsLocalizable)
                    {
                        attrs = _Component.GetType().GetCustomAttributes(typeof(LocalizationResourceAttribute), true);
                        if (attrs != null && attrs.Length > 0)
                        {
                            Type[] types = (attrs[0] as LocalizationResourceAttribute).TypesOfLocalizationResource;
                            if (types != null && types.Length > 0)
                            {
                                // The resource key is the method name plus "_Name", so a method
                                // Reset is looked up as Reset_Name; the bare name is also passed
                                // as the second argument.
                                verbName = ResourceLib.GetPropertyValueAsString(ExtTypeDescriptionProvider.ExtPropertyDescriptor.GetPropertyInResource(types, _Component.GetType(), verbName + "_Name"), verbName);
                            }
                        }
                    }



                    PropertyGridVerb verb = new PropertyGridVerb(verbName, new EventHandler(VerbEventHandler), mi);
                    // Adding through the property does not recurse, because _Verbs was assigned
                    // above, so the getter returns the collection being filled.
                    Verbs.Add(verb);
                }
                
                return _Verbs;
            }
        }

        private void VerbEventHandler(object sender, EventArgs e)
        {
            PropertyGridVerb verb = sender as PropertyGridVerb;
            if (verb == null)
                return;

            // The sender is the verb itself; a sender that is not a PropertyGridVerb is ignored.
            // Exceptions thrown by the called method come out of Invoke wrapped in a
            // TargetInvocationException.
            verb.VerbMethodInfo.Invoke(_Component, null);
        }

        public IComponent Component
        {
            get { throw new NotImplementedException(); }
        }

        public IContainer Container
        {
            get { return null; }
        }

        public bool DesignMode
        {
            get { return true; }
        }

        public string Name
        {
            get
            {
                return "Verb";
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public object GetService(Type serviceType)
        {
            // IMenuCommandService is the only service served, and it is how a caller reaches
            // Verbs; any other request gets null.
            if (serviceType == typeof(IMenuCommandService))
                return this;
            else
                return null;
        }
    }
}

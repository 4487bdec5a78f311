/*
 * Wraps a public Page subclass as a workspace page extension. The constructor finds the page's
 * single PageAttribute and builds its descriptor. CanExecute and Initialize then use that
 * descriptor, and Execute opens a new page of the stored type on the active monitor.
 */
using System;
using Genetec.Sdk.Workspace.Extensions;
using Genetec.Sdk.Workspace.Pages;

namespace Lorvolin.FMGenetec.Sdk.Workspace.Extensions
{
    
    public class CustomPageExtension : Genetec.Sdk.Workspace.Extensions.PageExtension
    {
        private readonly Type m_type;
        /// <summary>
        /// Stays null in any of these cases: the type is not a public Page subclass, it lacks
        /// exactly one PageAttribute, the attribute names no PageDescriptor subclass, or that
        /// subclass's construction throws.
        /// </summary>
        private PageDescriptor m_descriptor;

        public CustomPageExtension(Type type)
        {
            m_type = type;
            if(type.IsSubclassOf(typeof(Page)) && (type.IsPublic == true))
            {
                PageAttribute[] attrInstances = (PageAttribute[])type.GetCustomAttributes(typeof(PageAttribute), false);
                if (attrInstances.Length == 1) 
                {
                    Type descType = attrInstances[0].Descriptor;
                    if (descType != null && descType.IsSubclassOf(typeof(PageDescriptor)))
                    {
                        try
                        {
                            m_descriptor = (PageDescriptor)Activator.CreateInstance(descType);
                        }
                        catch(Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }
                }
            }
        }

        public override bool CanExecute()
        {
            // Returns false when there is no descriptor, so HasPrivilege is never called on null.
            return m_descriptor != null && m_descriptor.HasPrivilege();
        }

        public override void Execute()
        {
            Page page = null;

            // Creates a new page on every call; a type that is not a Page yields null, and nothing
            // is added.
            page = Activator.CreateInstance(m_type) as Page;
            if (page == null) return;

            page.Initialize(Workspace);

            try
            {
                Workspace.ActiveMonitor.Pages.Add(page);
                Workspace.ActiveMonitor.ActivePage = page;    
            }
            catch(Genetec.Sdk.SdkException ex)
            {
                Console.WriteLine(ex.ErrorCode);
            }            
        }

        public override void Initialize(Genetec.Sdk.Workspace.Workspace workspace)
        {
            // Initializes the descriptor with the SDK before the base receives it; the base gets
            // null when there is no descriptor.
            if (m_descriptor != null)
            {
                m_descriptor.Initialize(workspace.Sdk);
            }
            base.Initialize(workspace, m_descriptor);
        }
    }
}

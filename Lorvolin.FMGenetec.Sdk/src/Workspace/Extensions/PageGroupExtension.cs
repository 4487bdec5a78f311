using System;
using Genetec.Sdk.Workspace.Extensions;
using System.Windows.Media;
using Genetec.Sdk;
using Genetec.Sdk.Workspace.Pages;

namespace Lorvolin.FMGenetec.Sdk.Workspace.Extensions
{
    // Summary:
    //Declare a new folder used to regroup Page Extensions under a category.
    public class PageGroupExtension : PageExtension
    {
        /// Summary:
        /// Gets a value indicating whether this instance is a group.
        // Returns: 
        // True
        public sealed override bool IsGroup { get { return true; } }


        /// Summary:
        /// Determines whether this instance can execute.
        //Returns:
        // Always returns true
        public override bool CanExecute()
        {
            // Groups have no action of their own, so Execute is empty.
            return (true);
        }

          /// Summary:
        /// Executes this instance.
        public override void Execute()
        {
        }

       // Summary:
       // Initializes an instance of the PageGroupExtension class.
       // 
       // Parameters:
       //   uniqueId:
       //     A Guid ID for the Group Extension that uniquely represents this Group
       //
       //   parentCategoryId: 
       //     A Guid ID for the Category that hold, this group. Note that the 
       //     category should have been created by the plugin that wants to extend the
       //     page or aldeady created by another application.
       //   name:
       //     The group name displayed in the GUI
       //   imageSource:
       //     Icon for group
       //   priority:
       //     Order for group

        public PageGroupExtension(Guid uniqueId, Guid parentCategoryId, string name, ImageSource imageSource, int priority)
        {
            // All five values are written into m_instance. The base class must therefore have
            // created it before this body runs.
            m_instance.Id = uniqueId;
            // The id is stored without checking that the category exists.
            m_instance.Category = parentCategoryId;
            m_instance.Name = name;
            m_instance.Icon = imageSource;
            m_instance.Priority = priority;
        }
    }
}

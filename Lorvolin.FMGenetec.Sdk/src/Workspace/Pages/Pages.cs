using System;
using System.Windows.Media;


namespace Lorvolin.FMGenetec.Sdk.Workspace.Pages
{
    /// <summary>
    /// Represents a page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class Page : Attribute
    {
        /// <summary>
        /// Page is an attribute, so its public properties can be set in an attribute declaration on
        /// a class or struct.
        /// </summary>
        private Guid _type;
        /// <summary>
        /// Gets and sets a custom Page identifier.
        /// </summary>
        public Guid Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Gets and sets the Generic Workspace used by the Report.
        /// </summary>
        public Workspace Workspace
        {
            get;
            set;
        }

        /// <summary>
        /// Only the Page(object) constructor writes this field and no member reads it, so View does
        /// not return the object passed there.
        /// </summary>
        private object m_obj = null;
        /// <summary>
        /// Gets and sets the Page itself
        /// </summary>
        public object View
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a new <see cref="Page"/>.
        /// </summary>
        public Page()
        {
        }

        /// <summary>
        /// The argument goes into m_obj, not View, which stays null after this constructor.
        /// </summary>
        public Page(object obj)
        {
            m_obj = obj;
        }

        /// <summary>
        /// Performs custom initialization of a custom page.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Sets the serialized state that contains the current settings.
        /// </summary>
        /// <param name="data">The array of bytes that contains the serialized settings.</param>
        protected virtual void Deserialize(byte[] data)
        {
        }

        /// <summary>
        /// Gets the serialized state that contains the current settings.
        /// </summary>
        /// <returns>An array of bytes that contains the serialized settings.
        /// </returns>
        protected virtual byte[] Serialize()
        {
            // The base returns null, so callers must handle a null settings array when a page does
            // not override this.
            return null;
        }

        /// <summary>
        /// Gets the page descriptor
        /// </summary>
        /// <value>
        /// The page descriptor
        /// </value>
        public Type Descriptor
        {
            get;
            private set;
        }

        /// <summary>
        /// A Type argument binds to this overload; any other argument type binds to Page(object).
        /// Descriptor is only set here.
        /// </summary>
        public Page(Type pageDescriptor)
        { 
            this.Descriptor = pageDescriptor;
        }
    }
    
    /// <summary>
    /// Represents a Page Descriptor
    /// </summary>
    public class PageDescriptor
    {
        /// <summary>
        /// Name returns this field, which starts empty and has no setter, so a subclass must
        /// override Name to give a page a name.
        /// </summary>
        private string m_strName = "";

        private Guid _type;
        private ImageSource _icon;
        private ImageSource _thumbnail;
        private Guid _categoryId;

        /// <summary>
        /// Creates a new instance of a PageDescriptor
        /// </summary>
        public PageDescriptor()
        {
        }

        /// <summary>
        /// Gets the report name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public virtual string Name
        {
            get 
            {
                return m_strName; 
            }
        }

        /// <summary>
        /// Gets the page type.
        /// </summary>
        public virtual Guid Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
    
        /// <summary>
        /// Gets page icon.
        /// </summary>
        public virtual ImageSource Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
            }
        }

        /// <summary>
        /// Gets page thumbnail.
        /// </summary>
        public virtual ImageSource Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
            }
        }

        /// <summary>
        /// Gets category id.
        /// </summary>
        public virtual Guid CategoryId
        {
            get
            {
                return _categoryId;
            }
            set
            {
                _categoryId = value;
            }
        }

        /// <summary>
        /// Gets report description.
        /// </summary>
        public virtual string Description
        {
            get
            {
                // The base always returns an empty string; override to give a description.
                return string.Empty;
            }
        }
    }
}

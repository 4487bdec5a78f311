/*
 * Meets ICollection<Page> without holding items: both Add overloads and Clear discard their input,
 * CopyTo writes nothing, and Count and IsReadOnly are plain settable values.
 */
using System.Collections.Generic;

namespace Lorvolin.FMGenetec.Sdk.Workspace.Pages
{
    public class PageCollection: ICollection<Page>
    {
        public void Add(Page item)
        {            
        }

        public void Add(ConfigPage item) 
        {
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Reports true for any item, including null.
        /// </summary>
        public bool Contains(Page item)
        {
            return true;
        }

        public void CopyTo(Page[] array, int arrayIndex)
        {
        }

        public int Count { get; set; }

        public bool IsReadOnly { get; set; }

        public bool Remove(Page item)
        {
            return false;
        }

        public IEnumerator<Page> GetEnumerator()
        {
            return null;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator forwards to the generic one.
            return GetEnumerator();
        }
    }
}

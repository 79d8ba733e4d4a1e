using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalviRel.ScanDevices
{
    /// <summary>
    /// The read-only view of a device's parameters that the host is given. It follows the
    /// editable collection that the device keeps.
    /// </summary>
    public class ParameterCollection : ReadOnlyCollection<Parameter>
    {
        private ParameterCollection(IList<Parameter> list)
            : base(list)
        {
        }

        /// <summary>
        /// The collection a device fills and hands out as ReadOnlyCollection.
        /// </summary>
        public class EditableParameterCollection : Collection<Parameter>
        {
            private ParameterCollection m_ReadOnlyCollection;

            public EditableParameterCollection()
            {
                m_ReadOnlyCollection = new ParameterCollection(this);
            }

            public ParameterCollection ReadOnlyCollection
            {
                get { return m_ReadOnlyCollection; }
            }
        }
    }
}

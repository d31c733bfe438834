/*
 * Observable list of entries that serializes as an XML root element named MaestroLibrary.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace MaestroLibrary
{
    [XmlRoot(ElementName = "MaestroLibrary", DataType = "Array")]
    public class EntryCollection : ObservableCollection<Entry>
    {
    }
}

/*
 * Creates a fixed set of 48 radios, one DisplayGateway and 47 DisplayNodes numbered 1 to 47, and
 * hands every one the same eight read and write delegates. It keeps them in four collections: a
 * list of all radios, a list of the nodes only, an integer-keyed index and a LinkedRadio-keyed
 * index. Clear walks the LinkedRadio index and resets each radio through IDisplayRadio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DX80;

namespace UCT
{
    public class DX80Manager
    {
        public DX80Manager(Func<Int32, Int32, Task> readIOPoint, 
                           Func<Int32, Int32, Task> writeIOPoint,
                           Func<Int32, Int32, Task> readParams,
                           Func<Int32, Int32, Task> writeParams,
                           Func<Int32, Int32, Task> readIOLink,
                           Func<Int32, Int32, Task> writeIOLink,
                           Func<Int32, Int32, Task> readAll,
                           Func<Int32, Int32, Task> writeAll)
        {
            AllRadios = new List<Radio>();
            NodeCollection = new List<DisplayNode>();
            IndexedRadios = new Dictionary<int, Radio>();
            LinkRadioCollection = new Dictionary<LinkedRadio, Radio>();

            MainGateway = new DisplayGateway(readIOPoint, writeIOPoint, readParams, writeParams, readIOLink, writeIOLink, readAll, writeAll);
            AllRadios.Add(MainGateway);
            // The gateway can be looked up under both key 0 and key 100, so IndexedRadios holds 49
            // entries for 48 radios.
            IndexedRadios.Add(0, MainGateway);
            IndexedRadios.Add(100, MainGateway);
            LinkRadioCollection.Add(LinkedRadio.Gateway, MainGateway);

            // For i from 0 to 46, the node number i + 1 (1 to 47) is the node id, the
            // IndexedRadios key and the integer value cast to LinkedRadio.
            for (int i = 0; i < 47; i++)
            {
                AllRadios.Add(new DisplayNode(i + 1, readIOPoint, writeIOPoint, readParams, writeParams, readIOLink, writeIOLink, readAll, writeAll));
                // Each node is read back with AllRadios.Last(), so it must be added to AllRadios
                // before the other collections are filled.
                NodeCollection.Add(AllRadios.Last() as DisplayNode);
                IndexedRadios.Add(i + 1, AllRadios.Last() as DisplayNode);
                LinkRadioCollection.Add((LinkedRadio)(i + 1), AllRadios.Last() as DisplayNode);
            }
        }

        public void Clear()
        {
            foreach (Radio r in LinkRadioCollection.Values)
            {
                (r as IDisplayRadio).Reset();
            }
        }

        public DisplayGateway MainGateway { get; protected set; }
        public List<Radio> AllRadios { get; protected set; }
        public List<DisplayNode> NodeCollection { get; protected set; }
        public Dictionary<Int32, Radio> IndexedRadios { get; protected set; }
        public Dictionary<LinkedRadio, Radio> LinkRadioCollection { get; protected set; }
    }
}

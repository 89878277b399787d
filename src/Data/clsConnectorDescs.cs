/*
 * A typed list of clsConnectorDesc objects that are appended in order and read by position.
 */
using System.Collections;


namespace SegPlan.Data
{
    public class clsConnectorDescs : CollectionBase
    {
        public void Add(clsConnectorDesc value)
        {
            this.List.Add(value);
        }

        public clsConnectorDesc this[int index]
        {
            get { return (clsConnectorDesc) this.List[index]; }
        }
    }
}

using System;
using System.Collections;
using System.ComponentModel;

namespace cnfchkui
{
    /// <summary>
    /// Indicates that this TypeConverter supports a sortable GetProperties
    /// method
    /// </summary>
    public class PropertySorter : ExpandableObjectConverter
    {
        #region TypeConverter Methods

        /// <summary>
        /// Indicates whether this object supports properties. By default, this
        /// is true
        /// </summary>
        /// <param name="context">
        /// An ITypeDescriptorContext that provides a format context
        /// </param>
        /// <returns>true if the GetProperties method should be called to find
        /// the properties of this object</returns>
        public override Boolean GetPropertiesSupported(
            ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returns a PropertyDescriptorCollection with the properties that this
        /// object exposes, filtered by attributes, and sorted according to
        /// the PropertyOrderAttribute
        /// </summary>
        /// <param name="context">
        /// An ITypeDescriptorContext that provides a format context
        /// </param>
        /// <param name="value">An Object containing the properties</param>
        /// <param name="attributes">
        /// An array of attributes that describe the properties
        /// </param>
        /// <returns>A PropertyDescriptorCollection with the properties that are
        /// exposed by this data type, or null if there are no properties
        /// </returns>
        public override PropertyDescriptorCollection GetProperties(
            ITypeDescriptorContext context, 
            Object value, Attribute[] attributes)
        {
            // The ordering applies only to the descriptors that pass the attribute filter the grid
            // passes in.
            PropertyDescriptorCollection pHold = 
                TypeDescriptor.GetProperties(value, attributes);

			ArrayList pOrderedList = new ArrayList();
           

            // build ArrayList[] of each property, sorting on its index value
            foreach (PropertyDescriptor descriptor in pHold)
            {
                Attribute nextAttribute = 
                    descriptor.Attributes[typeof(PropertyOrderAttribute)];
                if (nextAttribute != null)
                {
                    PropertyOrderAttribute propOrder = 
                        (PropertyOrderAttribute)nextAttribute;
                    pOrderedList.Add(new PropertyOrderPair(
                        descriptor.Name,propOrder.Order));
                }
                else
                {
                    // if there is no index attr., add as 0 (uninit)
                    pOrderedList.Add(new PropertyOrderPair(
                        descriptor.Name, 0));
                }
            }
            
            // The sort uses PropertyOrderPair's comparison. ArrayList.Sort is not stable, so
            // properties with equal order may come out in any order relative to each other.
            pOrderedList.Sort();

            // build new string[] from the sorted elements in the ArrayList
            ArrayList propertyNames = new ArrayList();

            foreach (PropertyOrderPair pPair in pOrderedList)
            {
                propertyNames.Add(pPair.Name);
            }

            // call base GetProperties with our string[] of sorted properties
            return pHold.Sort((string[])propertyNames.ToArray(typeof(string)));
        }
        #endregion
    }

    /// <summary>
    /// PropertyOrderAttribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        #region Data

        /// <summary>
        /// Order values are only ranked against each other, so gaps such as 0, 2, 5 still sort
        /// correctly and negative values come first.
        /// </summary>
        private int _order = 0;

        #endregion

        #region CTors

        public PropertyOrderAttribute(int order)
        {
            _order = order;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Order
        /// </summary>
        public int Order
        {
            get { return _order; }
        }


        #endregion
    }

    /// <summary>
    /// A property name with its PropertyOrder, compared by order so that an ArrayList of pairs
    /// sorts into display order
    /// </summary>
    public class PropertyOrderPair : IComparable
    {
        private int _order;
        private string _name;

        public string Name
        {
            get { return _name; }
        }

        public PropertyOrderPair(string name, int order)
        {
            _order = order;
            _name = name;
        }

        public int CompareTo(object obj)
        {
            return _order.CompareTo(((PropertyOrderPair)obj)._order);
        }
    }
}

using VelveNix.ViewModel.Base;

namespace VelveNix.CardManager
{
    /// <summary>
    /// Data object to hold the information of an item to be added to the expanded image.
    /// </summary>
    public class CardItemContent : BaseViewModel
    {
        /// <summary>
        /// One label and value row for the expanded view of a card item. Both are plain strings
        /// stored and shown as given.
        /// </summary>
        public CardItemContent(string property, string value)
        {
            this.Property = property;
            this.Value = value;
        }

        private string m_property;
        public string Property
        {
            get { return this.m_property; }
            set
            {
                this.m_property = value;
                this.OnPropertyChanged("Property");
            }
        }

        private string m_value;
        public string Value
        {
            get { return this.m_value; }
            set
            {
                this.m_value = value;
                this.OnPropertyChanged("Value");
            }
        }
    }
}

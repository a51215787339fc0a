/*
 * Holds the quantity chosen for one profile of a product on the detail screen, changed through the
 * Increase and Decrease commands.
 */
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Data.Offer;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;

namespace FenleVik.Client.Core.ViewModels.Catalog
{
    public class ProductDetailProfileViewModel : ViewModelBase
    {
        private int quantity;
        private ICommand decrease;
        private ICommand increase;

        public ProductDetailProfileViewModel(ProductInfo productInfo)
        {
            ProductInfo = productInfo;
            // 0 means not selected; ProductDetailViewModel only sends profiles with a positive
            // Quantity to the cart.
            Quantity = 0;
        }

        public ICommand Decrease
        {
            get { return decrease ?? (decrease = new MvxCommand(DecreaseImpl)); }
        }

        public ICommand Increase
        {
            get { return increase ?? (increase = new MvxCommand(IncreaseImpl)); }
        }

        public ProductInfo ProductInfo { get; private set; }

        public int Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value); }
        }

        private void IncreaseImpl()
        {
            Quantity++;
        }

        /// <summary>
        /// Keeps Quantity from going below 0: from 2 it goes to 1, and from 1 or 0 it ends at 0.
        /// Increase has no upper bound.
        /// </summary>
        private void DecreaseImpl()
        {
            if (Quantity > 1)
            {
                Quantity--;
            }
            else
            {
                Quantity = 0;
            }
        }
    }
}

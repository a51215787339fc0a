/*
 * Wraps one Category for display in the catalog list; its SubmitCategory command opens
 * ProductsViewModel for that category's Id, the same navigation CatalogViewModel.SubmitCategory
 * performs when given this item.
 */
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Data.Offer;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;

namespace FenleVik.Client.Core.ViewModels.Catalog
{
    public class CategoryViewModel : ViewModelBase
    {
        private ICommand submitCategory;

        public CategoryViewModel(Category category)
        {
            Category = category;
        }

        public ICommand SubmitCategory
        {
            get { return submitCategory ?? (submitCategory = new MvxCommand(SubmitCategoryImpl)); }
        }

        public Category Category { get; }

        private void SubmitCategoryImpl()
        {
            ShowViewModelParam<ProductsViewModel, int>(Category.Id);
        }
    }
}

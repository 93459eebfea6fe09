/*
 * Keeps a category node's three-state check box in step with the check boxes of its test cases.
 * Setting IsSelected on the category pushes true or false down to every child. Each child's
 * IsSelected change is heard through a weak PropertyChanged subscription made when the child
 * enters TestCases, and it recomputes the category value from the children. CalculateIsSelected is
 * the single rule for that value, and equality and hashing rest on the wrapped category info
 * alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.UI.Common.Presentation;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    /// <summary>
    /// Two instances wrapping equal TestCategoryInfo values compare equal even when their children
    /// differ, so hashed lookups find a category by its info.
    /// </summary>
    public class TestCaseCategoryViewModel : ViewModelBase, IEquatable<TestCaseCategoryViewModel>
    {
        public TestCaseCategoryViewModel(TestCategoryInfo testCategory)
        {
            TestCategory = testCategory ?? throw new ArgumentNullException(nameof(testCategory));

            IsExpanded = true;

            TestCases = new ObservableCollection<TestCaseViewModel>();
            TestCases.CollectionChanged += OnTestCasesCollectionChanged;

            // Update selection based on the collection of tests.
            UpdateIsSelected();
        }

        public TestCategoryInfo TestCategory { get; }

        public string Title => TestCategory.Title;

        public string Icon => TestCategory.Icon;

        public ObservableCollection<TestCaseViewModel> TestCases { get; }

        public bool? IsSelected
        {
            get => _isSelected;
            set
            {
                // Only a real change is pushed down, and because the comparison is value == true,
                // an indeterminate null sets every child to false.
                if (SetProperty(ref _isSelected, value))
                {
                    foreach (var testCaseViewModel in TestCases)
                    {
                        testCaseViewModel.IsSelected = value == true;
                    }

                    // Recomputes from the children after the push, so setting null on a category
                    // with children ends with the stored value false.
                    UpdateIsSelected();
                }
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }
        public override int GetHashCode()
        {
            return TestCategory.GetHashCode();
        }

        public bool Equals(TestCaseCategoryViewModel other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return TestCategory.Equals(other.TestCategory);
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (GetType() != obj.GetType())
            {
                return false;
            }

            return Equals((TestCaseCategoryViewModel)obj);
        }

        private void UpdateIsSelected()
        {
            // Goes through the public setter, so a changed computed value is also written to every
            // child and raised as a property change.
            IsSelected = CalculateIsSelected();
        }

        private bool? CalculateIsSelected()
        {
            // Empty and all-unchecked collections both give false; for example children [true,
            // true] give true and [true, false] give null.
            if (TestCases.Count == 0 || TestCases.All(model => model.IsSelected == false))
            {
                return false;
            }

            if (TestCases.All(model => model.IsSelected))
            {
                return true;
            }

            return null;
        }

        private void OnTestCasesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems is not null)
            {
                foreach (var testCaseViewModel in e.OldItems.OfType<TestCaseViewModel>())
                {
                    // Handlers go through the weak event manager filtered to IsSelected, so
                    // removed items are unhooked here and other property changes of a child never
                    // reach this class.
                    PropertyChangedEventManager.RemoveHandler(testCaseViewModel, OnTestCaseViewModelPropertyChanged, nameof(TestCaseViewModel.IsSelected));
                }
            }

            if (e.NewItems is not null)
            {
                foreach (var testCaseViewModel in e.NewItems.OfType<TestCaseViewModel>())
                {
                    PropertyChangedEventManager.AddHandler(testCaseViewModel, OnTestCaseViewModelPropertyChanged, nameof(TestCaseViewModel.IsSelected));
                }
            }

            UpdateIsSelected();
        }

        private void OnTestCaseViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writes the backing field instead of the setter, so a change coming up from one child
            // is not pushed back down to all of them; the change event is then raised by hand.
            _isSelected = CalculateIsSelected();
            RaisePropertyChanged(nameof(IsSelected));
        }

        private bool? _isSelected;
        private bool _isExpanded;
    }
}

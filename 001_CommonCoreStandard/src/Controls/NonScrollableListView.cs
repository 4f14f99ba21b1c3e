/*
 * Shows every item of ItemsSource as a child view inside an inner StackLayout, with no scrolling
 * or cell reuse of its own. Setting ItemsSource rebuilds the stack from scratch, building each
 * child from ItemTemplate through createView. If the new source raises collection-change
 * notifications, a handler mirrors Add, Remove and Reset events into the stack. The _views map
 * ties each model object to its view so that removals can find the view to take out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	public class NonScrollableListView : ContentView
	{
		#region bindable properties

		/// <summary>
		/// The default list instance is created once, in the static initialiser, and shared as the
		/// default by every NonScrollableListView.
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
			propertyName: nameof(ItemsSource),
		    returnType: typeof(IList),
		    declaringType: typeof(NonScrollableListView),
            defaultValue: new List<object>(),
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: itemsSourceChanged);

		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
			propertyName: nameof(ItemTemplate),
			returnType: typeof(DataTemplate),
			declaringType: typeof(NonScrollableListView),
			defaultValue: new DataTemplate(typeof(ViewCell)),
			defaultBindingMode: BindingMode.TwoWay);

		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
			propertyName: nameof(Orientation),
			returnType: typeof(StackOrientation),
			declaringType: typeof(NonScrollableListView),
			defaultValue: StackOrientation.Vertical,
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: orientationChanged);

		#endregion

		#region properties

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}

		public StackOrientation Orientation
		{
			get { return (StackOrientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		#endregion

		#region fields

		/// <summary>
		/// Inner layout that holds the item views; it is set as Content in the constructor.
		/// </summary>
		readonly StackLayout _stack;
		/// <summary>
		/// Keyed by model object, so a model that is null or appears twice in the source makes
		/// Dictionary.Add throw.
		/// </summary>
		readonly Dictionary<object, Xamarin.Forms.View> _views = new Dictionary<object, Xamarin.Forms.View>();

		#endregion

		public NonScrollableListView()
		{
			// Picks up the Orientation and VerticalOptions values current at construction; later
			// Orientation changes reach the stack through orientationChanged.
			var stack = new StackLayout {Orientation = Orientation, VerticalOptions = VerticalOptions};
			_stack = stack;
			Content = stack;
		}

		#region bindable properties delegates

		private static void itemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var listView = bindable as NonScrollableListView;
			if (listView == null)
				return;
			// Reference comparison: assigning the same list instance again does nothing.
			if (oldValue == newValue)
				return;
			var stack = listView._stack;
			stack.Children.Clear();
			listView._views.Clear();
			var value = newValue as IList;
			// A null or non-IList source leaves the stack empty.
			if (value == null)
				return;
			foreach (var model in value)
			{
				var view = listView.createView(model);
                stack.Children.Add(view);
				listView._views.Add(model, view);
			}
			var notifyList = value as INotifyCollectionChanged;
			if (notifyList == null)
				return;
			// Only sources that raise change notifications get live updates; a plain list is shown
			// as it was when assigned.
			onItemsSourceCollectionChanged(listView, notifyList);
		}

		private static void onItemsSourceCollectionChanged(NonScrollableListView listView, INotifyCollectionChanged observableCollection)
		{
			var stack = listView._stack;
			// The lambda captures listView and stays attached to this collection.
			observableCollection.CollectionChanged += (sender, args) =>
			{
				// Substitutes empty lists when the event carries no items, so the loops below
				// simply run zero times.
				var added = args.NewItems ?? new List<object>();
				var removed = args.OldItems ?? new List<object>();
				switch (args.Action)
				{
					case NotifyCollectionChangedAction.Remove:
						foreach (var model in removed)
						{
							// Each removed model must be in _views; the indexer throws
							// KeyNotFoundException otherwise.
							stack.Children.Remove(listView._views[model]);
							listView._views.Remove(model);
						}
						break;
					case NotifyCollectionChangedAction.Add:
						var addIndex = args.NewStartingIndex;
						foreach (var model in added)
						{
							var view = listView.createView(model);
							stack.Children.Insert(addIndex, view);
							listView._views.Add(model, view);
							addIndex+=2;
						}
						break;
					case NotifyCollectionChangedAction.Reset:
						stack.Children.Clear();
						listView._views.Clear();
						// Rebuilds from the current ItemsSource property rather than from the
						// event arguments.
						foreach (var model in listView.ItemsSource)
						{
							var view = listView.createView(model);
							stack.Children.Add(view);
							listView._views.Add(model, view);
						}
						break;
					case NotifyCollectionChangedAction.Replace:
					case NotifyCollectionChangedAction.Move:
						break;
				}
			};
		}

		private static void orientationChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var listView = bindable as NonScrollableListView;
			if (listView == null)
				return;
			if (oldValue == newValue)
				return;
			// Only the inner stack's orientation changes; existing child views are kept.
			listView._stack.Orientation = (StackOrientation)newValue;
		}

		#endregion

		#region methods

		/// <summary>
		/// Builds one item view from ItemTemplate. A ViewCell contributes its View, and any other
		/// View is used directly. Either way, the item becomes its BindingContext.
		/// </summary>
		private Xamarin.Forms.View createView(object item)
		{
			var content = ItemTemplate?.CreateContent();
			var awesomeCell = content as ViewCell;
			var view = awesomeCell != null ? awesomeCell.View : content as Xamarin.Forms.View;
		    if (view != null)
		    {
		        view.BindingContext = item;
                return view;
            }
			// Errors are checked in order: a missing template, then a template producing nothing,
			// then an unsupported type; for example, a template producing a TextCell is neither a
			// ViewCell nor a View and reaches the NotSupportedException.
			if (ItemTemplate == null)
				throw new Exception("ItemTemplate is null");
		    if (content == null)
		        throw new Exception("ItemTemplate is empty");
			throw new NotSupportedException($"{content.GetType()} is not supported by {nameof(ItemTemplate)}");
		}

		#endregion
	}
}

/*
 * Drives a WPF selector that narrows catalog items through three cascading lists (category, then
 * class, then item), filtered by department, by product/service/all, by dealer and by a
 * professional flag. Changing a filter reloads categories from Service.Catalogo, and the lists are
 * updated on the dispatcher. Picking a category reloads classes through the view's CurrentChanged
 * event, and picking a class reloads items the same way. Search text is debounced by a one-shot
 * 500 ms timer before items reload. In search mode, items come from a product search by code and
 * text, and their Valor values are summed into SumTotal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Application=System.Windows.Application;
using Timer=System.Timers.Timer;

namespace Pridabex.Windows
{
	/// <summary>
	/// Bindable state for the selector; every filter setter raises PropertyChanged so bound
	/// controls follow the nullable flags below.
	/// </summary>
	public class ItemSelectorController : INotifyPropertyChanged
	{
		readonly CollectionViewSource _categoryList;
		readonly CollectionViewSource _classList;
		readonly CollectionViewSource _itemList;
		readonly CollectionViewSource _itemListInventario;
		/// <summary>
		/// Fixed at construction: true makes RefreshItemData use the product search with code and
		/// SumTotal instead of the general item search.
		/// </summary>
		readonly bool _searchFunc;

		ProveedorRowKey _dealerKey;
		/// <summary>
		/// Three-way department filter: true is department 1, false is department 2, null is all
		/// departments.
		/// </summary>
		bool? _isDepartament1Selected;
		/// <summary>
		/// Three-way kind filter: true is products, false is services, null is all items.
		/// </summary>
		bool? _isProductSelected;
		/// <summary>
		/// When false, RefreshItemData does nothing and the item list stays cleared.
		/// </summary>
		bool _refreshItems;
		string _searchCode;
		string _searchItemText;
		bool _useBonus;
		bool? _useProfessional;
		decimal? _sumTotal;

		/// <summary>
		/// One-shot timer used only to debounce SearchItemText.
		/// </summary>
		readonly Timer _timer;

		/// <summary>
		/// Defaults to products in department 1, without search mode.
		/// </summary>
		public ItemSelectorController()
			: this(true, true)
		{
		}

		public ItemSelectorController(bool isProductSelected)
			: this(isProductSelected, true)
		{
		}

		public ItemSelectorController(bool isProductSelected, bool isDepartament1Selected)
			: this(isProductSelected, isDepartament1Selected, false)
		{
		}

		public ItemSelectorController(bool isProductSelected, bool isDepartament1Selected, bool searchFunc)
		{
			this._isProductSelected = isProductSelected;
			this._isDepartament1Selected = isDepartament1Selected;
			this._searchItemText = string.Empty;
			this._refreshItems = true;

			this._itemList = new CollectionViewSource();
			this._itemListInventario = new CollectionViewSource();
			this._categoryList = new CollectionViewSource();
			this._classList = new CollectionViewSource();
			this._searchFunc = searchFunc;

			// AutoReset false makes each Start fire Elapsed once, 500 ms later, unless Stop/Start
			// restarts the wait.
			this._timer = new Timer(500)
			{
				AutoReset = false
			};
			this._timer.Elapsed += this.TimerElapsed;
		}

		public ICollectionView ItemList
		{
			get { return this._itemList.View; }
		}

		public ICollectionView ItemListInventario
		{
			get
			{
				// Rebuilt on every read: takes the current item list's source, casts each entry to
				// ProductoItem and orders by Nombre.
				var sortedList = this._itemList.View.SourceCollection.Cast<ProductoItem>().OrderBy(i => i.Nombre);

				using (this._itemListInventario.DeferRefresh())
				{
					this._itemListInventario.Source = sortedList;
				}
				// The returned view starts with no current item.
				this._itemListInventario.View.MoveCurrentTo(null);
				return this._itemListInventario.View;
			}
		}

		/// <summary>
		/// Key of the category currently selected in CategoryList, or null when nothing is
		/// selected.
		/// </summary>
		public CategoriaRowKey CategorySelected
		{
			get
			{
				CategoriaRowKey categoryKey = null;

				var categoryRow = this._categoryList.View.CurrentItem as CategoriaRow;
				if (categoryRow != null)
				{
					categoryKey = new CategoriaRowKey
					{
						CategoriaID = categoryRow.CategoriaID
					};
				}

				return categoryKey;
			}
		}

		public ICollectionView CategoryList
		{
			get { return this._categoryList.View; }
		}

		public ClaseRowKey ClassSelected
		{
			get
			{
				ClaseRowKey claseKey = null;

				var classRow = this._classList.View.CurrentItem as ClaseRow;
				if (classRow != null)
				{
					claseKey = new ClaseRowKey
					{
						ClaseID = classRow.ClaseID
					};
				}
				return claseKey;
			}
		}

		public ICollectionView ClassList
		{
			get { return this._classList.View; }
		}

		/// <summary>
		/// Maps the department flag to an ID: true gives 1, false gives 2, null (all) gives no key.
		/// </summary>
		public DepartamentoRowKey DepartmentSelected
		{
			get
			{
				DepartamentoRowKey departmentKey = null;
				if (this._isDepartament1Selected.HasValue)
				{
					departmentKey = new DepartamentoRowKey
					{
						DepartamentoID = this._isDepartament1Selected.Value ? 1 : 2
					};
				}

				return departmentKey;
			}
		}

		public bool IsAllDepartamentSelected
		{
			get { return !this._isDepartament1Selected.HasValue; }
			// Setting true switches to all departments; setting false while on all falls back to
			// department 1; a setting that matches the current state returns without reloading.
			set
			{
				if (value)
				{
					if (!this._isDepartament1Selected.HasValue)
					{
						return;
					}

					this._isDepartament1Selected = null;
				}
				else
				{
					if (this._isDepartament1Selected.HasValue)
					{
						return;
					}

					this._isDepartament1Selected = true;
				}

				this.RefreshCategoryData();
				this.OnPropertyChanged("IsAllDepartamentSelected");
				this.OnPropertyChanged("IsDepartament1Selected");
				this.OnPropertyChanged("IsDepartament2Selected");
			}
		}

		public bool IsDepartament1Selected
		{
			get { return this._isDepartament1Selected.HasValue && this._isDepartament1Selected.Value; }
			set
			{
				// Returns only when the flag already equals value. Setting false while department
				// 1 is chosen, or while all is chosen, switches to department 2, since the field
				// becomes false.
				if (this._isDepartament1Selected.HasValue && value == this._isDepartament1Selected.Value)
				{
					return;
				}

				this._isDepartament1Selected = value;

				this.RefreshCategoryData();
				this.OnPropertyChanged("IsAllDepartamentSelected");
				this.OnPropertyChanged("IsDepartament1Selected");
				this.OnPropertyChanged("IsDepartament2Selected");
			}
		}

		public bool IsDepartament2Selected
		{
			get { return this._isDepartament1Selected.HasValue && !this._isDepartament1Selected.Value; }
			set
			{
				// Returns when department 2 is already chosen (field false) and value is true.
				// Otherwise the field becomes !value, so setting false switches to department 1,
				// including from all departments.
				if (this._isDepartament1Selected.HasValue && value != this._isDepartament1Selected.Value)
				{
					return;
				}

				this._isDepartament1Selected = !value;

				this.RefreshCategoryData();
				this.OnPropertyChanged("IsDepartament2Selected");
				this.OnPropertyChanged("IsDepartament1Selected");
				this.OnPropertyChanged("IsAllDepartamentSelected");
			}
		}

		public bool IsProductSelected
		{
			get { return this._isProductSelected.HasValue && this._isProductSelected.Value; }
			set
			{
				// Same pattern as the department flags: setting false moves to services, including
				// from all items.
				if (this._isProductSelected.HasValue && value == this._isProductSelected.Value)
				{
					return;
				}

				this._isProductSelected = value;
				this.RefreshCategoryData();
				this.OnPropertyChanged("IsProductSelected");
				this.OnPropertyChanged("IsServiceSelected");
				this.OnPropertyChanged("ItemSelectorDisplayText");
			}
		}

		public bool IsServiceSelected
		{
			get { return this._isProductSelected.HasValue && !this._isProductSelected.Value; }
			set
			{
				// Setting false moves to products; setting true while services are already chosen
				// returns.
				if (this._isProductSelected.HasValue && value != this._isProductSelected.Value)
				{
					return;
				}

				this._isProductSelected = !value;
				this.RefreshCategoryData();
				this.OnPropertyChanged("IsProductSelected");
				this.OnPropertyChanged("IsServiceSelected");
				// ItemSelectorDisplayText depends on the kind flag, so it is raised with it.
				this.OnPropertyChanged("ItemSelectorDisplayText");
			}
		}

		public bool IsAllItemFilterSelected
		{
			get { return !this._isProductSelected.HasValue; }
			set
			{
				// True clears the kind filter to all items; false only acts when all items is
				// chosen.
				if (value)
				{
					if (!this._isProductSelected.HasValue)
					{
						return;
					}

					this._isProductSelected = null;
				}
				else
				{
					if (this._isProductSelected.HasValue)
					{
						return;
					}

					// Leaving "all items" falls back to products.
					this._isProductSelected = true;
				}

				this.RefreshCategoryData();
				this.OnPropertyChanged("IsProductSelected");
				this.OnPropertyChanged("IsServiceSelected");
				this.OnPropertyChanged("ItemSelectorDisplayText");
				this.OnPropertyChanged("IsAllItemFilterSelected");
			}
		}

		/// <summary>
		/// Only stored here; it changes item results when RefreshItemData next runs, and only in
		/// products mode.
		/// </summary>
		public bool UseBonus
		{
			get { return this._useBonus; }
			set
			{
				if (value == this._useBonus)
				{
					return;
				}

				this._useBonus = value;
				this.OnPropertyChanged("UseBonus");
			}
		}

		/// <summary>
		/// Feeds the product category, class and item queries; changing it does not reload anything
		/// by itself.
		/// </summary>
		public bool? UseProfessional
		{
			get { return this._useProfessional; }
			set
			{
				if (value == this._useProfessional)
				{
					return;
				}

				this._useProfessional = value;
				this.OnPropertyChanged("UseProfessional");
			}
		}

		public ProveedorRowKey DealerKey
		{
			get { return this._dealerKey; }
			// Dealers are compared by ProveedorID, so a different key object with the same ID
			// keeps the old object and skips the reload. Any real change reloads categories.
			set
			{
				if (this._dealerKey == null)
				{
					if (value == null)
					{
						return;
					}

					this._dealerKey = value;
					this.RefreshCategoryData();
					this.OnPropertyChanged("DealerKey");
					return;
				}

				if (value == null)
				{
					this._dealerKey = null;
					this.RefreshCategoryData();
					this.OnPropertyChanged("DealerKey");
				}
				else if (this._dealerKey.ProveedorID != value.ProveedorID)
				{
					this._dealerKey = value;
					this.RefreshCategoryData();
					this.OnPropertyChanged("DealerKey");
				}
			}
		}

		public string SearchCode
		{
			get { return this._searchCode; }
			// Read only in search mode, when items next reload; setting it triggers no reload.
			set
			{
				if (value == this._searchCode)
				{
					return;
				}

				this._searchCode = value;
				this.OnPropertyChanged("SearchCode");
			}
		}

		public string SearchItemText
		{
			get { return this._searchItemText; }
			// Each change restarts the timer, so typing with short pauses triggers one reload 500
			// ms after the last keystroke.
			set
			{
				if (value == this._searchItemText)
				{
					return;
				}

				this._searchItemText = value;
				this._timer.Stop();
				this._timer.Start();

				this.OnPropertyChanged("SearchItemText");
			}
		}

		public decimal? SumTotal
		{
			get { return this._sumTotal; }
			// Written by RefreshItemData in search mode; each += there raises PropertyChanged
			// again.
			set
			{
				if (value == this._sumTotal)
				{
					return;
				}

				this._sumTotal = value;
				this.OnPropertyChanged("SumTotal");
			}
		}

		public bool RefreshItems
		{
			get { return this._refreshItems; }
			// False clears the item list source right away. True only re-enables loading, and
			// items stay empty until something calls RefreshItemData.
			set
			{
				if (!value)
				{
					using (this._itemList.DeferRefresh())
					{
						this._itemList.Source = null;
					}
					this.OnPropertyChanged("ItemList");
				}
				this._refreshItems = value;
				this.OnPropertyChanged("RefreshItems");
			}
		}

		public string ItemSelectorDisplayText
		{
			get
			{
				// Null gives All, false gives Servicios, true gives Productos.
				if (!this._isProductSelected.HasValue)
					return TextResources.All;
				if (!this._isProductSelected.Value)
					return TextResources.Servicios;
				return TextResources.Productos;
			}
		}

		void TimerElapsed(object sender, ElapsedEventArgs e)
		{
			// Elapsed runs off the UI thread, so the reload is posted to the application
			// dispatcher before it touches the collection views.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
			{
				this.RefreshItemData();
				return null;
			}), null);
		}

		/// <summary>
		/// Empties all three lists on the dispatcher of the category view source, using typed empty
		/// lists so the views have an element type.
		/// </summary>
		public void ClearLists()
		{
			IList emptyCategoryList = new List<CategoriaRow>();
			IList emptyClassList = new List<ClaseRow>();
			IList emptyItemList = new List<ItemSearchResult>();

			this._categoryList.Dispatcher.BeginInvoke((Action) (() =>
			{
				using (this._categoryList.DeferRefresh())
				{
					this._categoryList.Source = emptyCategoryList;
				}

				using (this._classList.DeferRefresh())
				{
					this._classList.Source = emptyClassList;
				}

				using (this._itemList.DeferRefresh())
				{
					this._itemList.Source = emptyItemList;
				}

				this.OnPropertyChanged("CategoryList");
				this.OnPropertyChanged("ClassList");
				this.OnPropertyChanged("ItemList");
			}));
		}

		public void Refresh()
		{
			this.RefreshCategoryData();
		}

		/// <summary>
		/// Passes a null dealer, which clears any dealer filter.
		/// </summary>
		public void Refresh(bool isProductSelected, bool isDepartament1Selected)
		{
			Refresh(isProductSelected, isDepartament1Selected, null);
		}

		/// <summary>
		/// Sets the filters directly, without the setters' equality checks, so categories always
		/// reload and every dependent property is raised.
		/// </summary>
		public void Refresh(bool isProductSelected, bool isDepartament1Selected, ProveedorRowKey dealerKey)
		{
			this._isProductSelected = isProductSelected;
			this._isDepartament1Selected = isDepartament1Selected;
			this._dealerKey = dealerKey;

			this.RefreshCategoryData();
			this.OnPropertyChanged("IsDepartament2Selected");
			this.OnPropertyChanged("IsDepartament1Selected");
			this.OnPropertyChanged("IsAllDepartamentSelected");
			this.OnPropertyChanged("IsProductSelected");
			this.OnPropertyChanged("IsServiceSelected");
			this.OnPropertyChanged("ItemSelectorDisplayText");
			this.OnPropertyChanged("DealerKey");
		}

		/// <summary>
		/// Replaces the dealer without comparing IDs and always reloads categories.
		/// </summary>
		public void Refresh(ProveedorRowKey dealerKey)
		{
			this._dealerKey = dealerKey;

			this.RefreshCategoryData();
			this.OnPropertyChanged("IsDepartament2Selected");
			this.OnPropertyChanged("IsDepartament1Selected");
			this.OnPropertyChanged("IsAllDepartamentSelected");
			this.OnPropertyChanged("IsProductSelected");
			this.OnPropertyChanged("IsServiceSelected");
			this.OnPropertyChanged("ItemSelectorDisplayText");
			this.OnPropertyChanged("DealerKey");
		}

		/// <summary>
		/// Queries categories on the calling thread, then posts the swap of the list to the
		/// dispatcher. All-items mode filters by department only. Products mode also passes
		/// UseProfessional and, when a dealer is set, the dealer. Services mode filters by
		/// department only, ignoring dealer and professional.
		/// </summary>
		void RefreshCategoryData()
		{
			DepartamentoRowKey departmentKey = null;
			if (this._isDepartament1Selected.HasValue)
			{
				departmentKey = new DepartamentoRowKey
				{
					DepartamentoID = this._isDepartament1Selected.Value ? 1 : 2
				};
			}

			IList innerCategory;
			if (!this._isProductSelected.HasValue)
			{
				innerCategory = Service.Catalogo.GetSearchCategoriaByDepartamento(departmentKey);
			}
			else
			{
				if (this._isProductSelected.Value)
				{
					innerCategory = this._dealerKey == null ? Service.Catalogo.GetSearchCategoriaInProductoByDepartamento(departmentKey, this._useProfessional) : Service.Catalogo.GetSearchCategoriaInProductoByDepartamentoAndProveedor(departmentKey, this._useProfessional, this._dealerKey);
				}
				else
				{
					innerCategory = Service.Catalogo.GetSearchCategoriaInServicioByDepartamento(departmentKey);
				}
			}

			this._categoryList.Dispatcher.BeginInvoke((Action)(() =>
			{
				using (this._categoryList.DeferRefresh())
				{
					this._categoryList.Source = innerCategory;
				}
				// Selection changes in the new category view drive RefreshClassData.
				this._categoryList.View.CurrentChanged += CategoryListCurrentChanged;
				// Clearing the selection leaves classes and items to follow an empty category
				// choice.
				this._categoryList.View.MoveCurrentTo(null);

				// An empty category list has no current item to move from, so the class list is
				// emptied here directly.
				if (innerCategory.Count == 0)
				{
					UpdateClassList(null);
				}

				this.OnPropertyChanged("CategoryList");
			}));
		}

		/// <summary>
		/// Loads classes for the selected category with the same mode rules as the category query.
		/// With no category selected, data stays null and the class list is emptied.
		/// </summary>
		void RefreshClassData()
		{
			CategoriaRow categoryRow = null;

			if (this.CategoryList != null)
			{
				categoryRow = this.CategoryList.CurrentItem as CategoriaRow;
			}

			IList data = null;
			if (categoryRow != null)
			{
				DepartamentoRowKey departmentKey = null;
				if (this._isDepartament1Selected.HasValue)
				{
					departmentKey = new DepartamentoRowKey
					{
						DepartamentoID = this._isDepartament1Selected.Value ? 1 : 2
					};
				}

				var key = new CategoriaRowKey
				{
					CategoriaID = categoryRow.CategoriaID
				};

				if (!this._isProductSelected.HasValue)
				{
					data = Service.Catalogo.GetSearchClaseInItemByDepartamentoAndCategoria(departmentKey, key);
				}
				else
				{
					if (this._isProductSelected.Value)
					{
						data = this._dealerKey == null ? Service.Catalogo.GetSearchClaseInProductoByDepartamentoAndCategoria(departmentKey, key, this._useProfessional) : Service.Catalogo.GetSearchClaseInProductoByDepartamentoAndCategoriaAndProveedor(departmentKey, key, this._useProfessional, this._dealerKey);
					}
					else
					{
						data = Service.Catalogo.GetSearchClaseInServicioByDepartamentoAndCategoria(departmentKey, key);
					}
				}
			}
			UpdateClassList(data);
		}

		/// <summary>
		/// Null becomes an empty ClaseRow list, so the view always has a source.
		/// </summary>
		void UpdateClassList(IList classList)
		{
			if (classList == null)
			{
				classList = new List<ClaseRow>();
			}

			using (this._classList.DeferRefresh())
			{
				this._classList.Source = classList;
			}
			// Selection changes in the new class view drive RefreshItemData.
			this._classList.View.CurrentChanged += ClassListCurrentChanged;
			this._classList.View.MoveCurrentTo(null);

			// With no classes there is no selection change to reload items, so items are reloaded
			// here with no class filter.
			if (((IList)this._classList.Source).Count == 0)
			{
				RefreshItemData();
			}

			this.OnPropertyChanged("ClassList");
		}

		void CategoryListCurrentChanged(object sender, EventArgs e)
		{
			RefreshClassData();
		}

		void ClassListCurrentChanged(object sender, EventArgs e)
		{
			RefreshItemData();
		}

		/// <summary>
		/// Builds optional category, class and department keys from the current selections, so a
		/// missing selection leaves that filter off, then swaps in the result and clears the
		/// current item.
		/// </summary>
		void RefreshItemData()
		{
			if (!this._refreshItems)
			{
				return;
			}

			CategoriaRowKey categoryKey = null;
			ClaseRowKey classKey = null;
			DepartamentoRowKey departmentKey = null;
			if (this.CategoryList != null)
			{
				var categoryRow = this.CategoryList.CurrentItem as CategoriaRow;
				if (categoryRow != null)
				{
					categoryKey = new CategoriaRowKey
					{
						CategoriaID = categoryRow.CategoriaID
					};
				}
			}

			if (this.ClassList != null)
			{
				var classRow = this.ClassList.CurrentItem as ClaseRow;

				if (classRow != null)
				{
					classKey = new ClaseRowKey
					{
						ClaseID = classRow.ClaseID
					};
				}
			}

			if (this._isDepartament1Selected.HasValue)
			{
				departmentKey = new DepartamentoRowKey
				{
					DepartamentoID = this._isDepartament1Selected.Value ? 1 : 2
				};
			}

			IList innerItem;
			if (this._searchFunc)
			{
				var productoItemList = new List<ProductoItem>();
				long? code = null;
				bool validCode = true;
				if (!string.IsNullOrEmpty(this._searchCode))
				{
					// SearchCode must hold an integer within the range of long. Other text matches
					// no product. A null or empty code means no code filter.
					long parsedCode;
					// For example "123" searches code 123; "12a" or a value too large for long
					// gives an empty list; null or empty searches without a code.
					validCode = long.TryParse(this._searchCode, out parsedCode);
					if (validCode)
					{
						code = parsedCode;
					}
				}

				foreach (var product in validCode ? Service.Catalogo.SearchProducto(code, string.Empty, _searchItemText, departmentKey, categoryKey, classKey).Select(psr=>new ProductoItem(psr)) : Enumerable.Empty<ProductoItem>())
				{
					productoItemList.Add(product);
				}
				// Starts at 0, so an empty or rejected search shows a total of 0.
				SumTotal = 0;
				foreach (var productoItem in productoItemList)
				{
					SumTotal += productoItem.Valor;
				}
				innerItem = productoItemList;
			}
			else
			{
				if (!this._isProductSelected.HasValue)
				{
					// All-items mode: the three flags after the dealer are all true.
					innerItem = Service.Catalogo.SearchItem(_searchItemText, departmentKey, categoryKey, classKey, this._dealerKey, true, true, true, true, this._useProfessional);
				}
				else
				{
					// The flags after the dealer carry the product flag, its negation and
					// product-and-bonus, so UseBonus only matters in products mode.
					innerItem = Service.Catalogo.SearchItem(this._searchItemText, departmentKey, categoryKey, classKey, this._dealerKey, true, this._isProductSelected.Value, !this._isProductSelected.Value, this._isProductSelected.Value && this._useBonus, this._useProfessional);
				}
			}

			using (this._itemList.DeferRefresh())
			{
				this._itemList.Source = innerItem;
			}

			this._itemList.View.MoveCurrentTo(null);

			this.OnPropertyChanged("ItemList");
			// Raising ItemListInventario makes bound readers rebuild its sorted copy from the new
			// items.
			this.OnPropertyChanged("ItemListInventario");
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged only when a handler is attached.
		/// </summary>
		void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

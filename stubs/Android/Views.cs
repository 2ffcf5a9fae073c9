// Stand-in for Mono.Android's views and widgets (Android.Views, Android.Widget): a view tree that the
// LayoutInflater builds from the app's layout files, and that the stand-in device shows in text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object { }
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		Search = 3,
		Done = 6
	}
}

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum SoftInput
	{
		StateHidden = 2
	}

	public class Window : Java.Lang.Object
	{
		/// <summary>
		/// Ignores the mode, while Android applies it to the window's soft keyboard.
		/// </summary>
		public void SetSoftInputMode(SoftInput mode) { }
	}

	public class View : Java.Lang.Object
	{
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }

		public event EventHandler Click;

		public bool PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		/// <summary>
		/// Ignores the drawable, while Android draws it as the view's background.
		/// </summary>
		public void SetBackgroundDrawable(Drawable d) { }

		public virtual View FindViewById(int id)
		{
			return Id == id ? this : null;
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View>();

		public int ChildCount => Children.Count;

		public View GetChildAt(int index)
		{
			return Children[index];
		}

		public void AddView(View child)
		{
			Children.Add(child);
		}

		public override View FindViewById(int id)
		{
			return base.FindViewById(id) ?? Children.Select(child => child.FindViewById(id)).FirstOrDefault(view => view != null);
		}
	}

	/// <summary>
	/// Builds views from the app's layout file named by a Resource.Layout id: one view for each
	/// element, of the widget type of the element's name.
	/// </summary>
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		readonly Context context;

		internal LayoutInflater(Context context)
		{
			this.context = context;
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var app = context.GetType().Assembly;
			var name = "." + AppResources.Name(app, "Layout", resource) + ".axml";
			using (var stream = app.GetManifestResourceStream(app.GetManifestResourceNames().First(file => file.EndsWith(name))))
			{
				var view = Build(XElement.Load(stream));
				if (attachToRoot)
					root.AddView(view);
				// Returns the built view even when it is attached, while Android's Inflate returns
				// root in that case.
				return view;
			}
		}

		View Build(XElement element)
		{
			var kind = element.Name.LocalName;
			var type = typeof(View).Assembly.GetType("Android.Widget." + kind) ?? typeof(View).Assembly.GetType("Android.Views." + kind);
			var view = (View)Activator.CreateInstance(type);
			string Attribute(string name) => (string)element.Attribute(AndroidNs + name);

			var id = Attribute("id");
			if (id != null)
				view.Id = AppResources.Id(context.GetType().Assembly, id.Substring(id.IndexOf('/') + 1)).Value;
			if (view is TextView text)
			{
				text.Text = Attribute("text") ?? "";
				text.Hint = Attribute("hint") ?? "";
			}
			view.Visibility = Attribute("visibility") == "gone" ? ViewStates.Gone
				: Attribute("visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			foreach (var child in element.Elements())
				((ViewGroup)view).AddView(Build(child));
			return view;
		}
	}
}

namespace Android.Widget
{
	using Android.Views;

	public class TextView : View
	{
		public string Text { get; set; } = "";
		public string Hint { get; set; } = "";

		public event EventHandler<EditorActionEventArgs> EditorAction;

		/// <summary>
		/// What the keyboard's action key does: raises EditorAction.
		/// </summary>
		public virtual void OnEditorAction(ImeAction actionCode)
		{
			EditorAction?.Invoke(this, new EditorActionEventArgs(actionCode));
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(ImeAction actionId)
			{
				ActionId = actionId;
			}

			public ImeAction ActionId { get; }
		}
	}

	public class EditText : TextView { }

	public class Button : TextView { }

	public class ImageView : View
	{
		public void SetAlpha(int alpha) { }
	}

	public class ProgressBar : View { }

	public class FrameLayout : ViewGroup { }

	public class LinearLayout : ViewGroup { }

	public class RelativeLayout : ViewGroup { }

	/// <summary>
	/// Holds one row view for each of its adapter's items.
	/// </summary>
	public class ListView : ViewGroup
	{
		BaseAdapter adapter;

		public BaseAdapter Adapter
		{
			get { return adapter; }
			set
			{
				adapter = value;
				Children.Clear();
				// Every row is built at once, when the adapter is set, while Android's ListView
				// builds rows only as they scroll into view. A null adapter throws here, where
				// Android clears the list.
				for (int position = 0; position < value.Count; position++)
					AddView(value.GetView(position, null, this));
			}
		}
	}

	public abstract class BaseAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}
}

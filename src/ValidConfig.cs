/*
 * Defines CPF controls for a task page editor: a validation settings panel, three text box
 * variants, a CEF string visitor and a tree view item template. The three text boxes and the tree
 * item share one styling step, keyed on the control's type name, the current page's file name and
 * the bound variable's name. Each text box wires a handler that runs its own text through
 * Method_CompiledCode.A with 0 and writes the result back into Text. The validation panel's
 * handlers apply the same rewrite to its four text fields.
 */
using CPF;
using CPF.Controls;
using CPF.Cef;
using CPF.Drawing;
using CPF.Input;
using CPF.Shapes;
using CPF.Animation;
using CPF.Compiler;
using CPF.Design;
using RestSharp;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
namespace LRCJQ
{
	[DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]

	public class ValidConfig : CPF.Controls.Control
	{
		/// <summary>
		/// Backing field for TaskPage, set once by the constructor before InitializeComponent runs.
		/// </summary>
		TaskModel.Page page;
		StackPanel xDc;
		StackPanel xUs;
		StackPanel xDas;
		Panel xDn;
		RadioButton xRCJ;
		RadioButton xRPCJ;
		RadioButton xRJD;
		TextBoxSingle xValidContiner;
		TextBoxSingle xValidButton;
		TextBoxSingle xValidText;
		TextBoxSingle xValidCloseButton;
		private TaskModel.Page TaskPage
		{
			get
			{
				return page;
			}
			set
			{
				page = value;
			}
		}
		public ValidConfig(TaskModel.Page taskPage)
		{
			page = taskPage;
			InitializeComponent();
		}
		protected override void InitializeComponent()
		{
		}
		protected override void OnInitialized()
		{
		}
		/// <summary>
		/// Removes this control's parent from the parent's own container, closing whatever hosts
		/// the panel; if there is no parent, nothing happens.
		/// </summary>
		private void OnClose(CPF.CpfObject a, object b)
		{
			Parent?.RemoveFromParent();
		}
		/// <summary>
		/// Each Changed or Edited handler rebuilds its field's text through A with 0, so both
		/// events lead to the same rewrite.
		/// </summary>
		private void OnValidCloseButtonChanged(CPF.CpfObject a, object b)
		{
			var compiledCode = new Method_CompiledCode();
			xValidCloseButton.Text = compiledCode.A(0, xValidCloseButton.Text);
		}
		private void OnValidButtonChanged(CPF.CpfObject a, object b)
		{
			var compiledCode = new Method_CompiledCode();
			xValidButton.Text = compiledCode.A(0, xValidButton.Text);
		}
		private void OnValidContinerChanged(CPF.CpfObject a, object b)
		{
			var compiledCode = new Method_CompiledCode();
			xValidContiner.Text = compiledCode.A(0, xValidContiner.Text);
		}
		private void OnValidTextChanged(CPF.CpfObject a, object b)
		{
			var compiledCode = new Method_CompiledCode();
			xValidText.Text = compiledCode.A(0, xValidText.Text);
		}
		private void OnValidTextEdited(CPF.CpfObject a, object b)
		{
			var compiledCode = new Method_CompiledCode();
			xValidText.Text = compiledCode.A(0, xValidText.Text);
		}
		private void OnValidCloseButtonEdited(CPF.CpfObject a, object b)
		{
			var compiledCode = new Method_CompiledCode();
			xValidCloseButton.Text = compiledCode.A(0, xValidCloseButton.Text);
		}
		private void OnValidButtonEdited(CPF.CpfObject a, object b)
		{
			var compiledCode = new Method_CompiledCode();
			xValidButton.Text = compiledCode.A(0, xValidButton.Text);
		}
		private void OnValidContinerEdited(CPF.CpfObject a, object b)
		{
			var compiledCode = new Method_CompiledCode();
			xValidContiner.Text = compiledCode.A(0, xValidContiner.Text);
		}
	}
	/// <summary>
	/// Hands each visited string to Complete; if no callback is set, the string is dropped.
	/// </summary>
	public class MyStringVisitor : CPF.Cef.CefStringVisitor
	{
		public Action<string> Complete
		{
			get;
			set;
		}
		protected override void Visit(string value)
		{
			Complete?.Invoke(value);
		}
	}
	[DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]

	public class TextBoxMultiple : CPF.Controls.TextBox
	{
		/// <summary>
		/// Defaults to true, so formatting is on until a caller turns it off.
		/// </summary>
		private bool xEnableXPathKey = true;
		public bool EnableXPathKey
		{
			get
			{
				return xEnableXPathKey;
			}
			set
			{
				xEnableXPathKey = value;
				// Removing the handler before adding it keeps at most one subscription, even when
				// true is assigned more than once.
				if (xEnableXPathKey == true)
				{
					this.TextChanged -= FormatXPathKey;
					this.TextChanged += FormatXPathKey;
				}
				else
				{
					this.TextChanged -= FormatXPathKey;
				}
			}
		}
		/// <summary>
		/// Style keys run from general to specific: the type name, then the page file plus type
		/// (for example "Main.TextBoxMultiple"), then the variable name. The third key is null when
		/// DataContext is not a TaskModel.Variable. Existing styles are reloaded and missing ones
		/// are created with the same keys.
		/// </summary>
		protected override void InitializeComponent()
		{
			var type = this.GetType();
			var window = TaskDesign.QueryWindow(this);
			var style = TaskModel.Page.GetStyle(this);
			if (null != style)
			{
				style.ReloadStyle(type.Name);
				style.ReloadStyle(window.TaskData.taskPage.FileName + "." + type.Name);
				style.ReloadStyle((this.DataContext as TaskModel.Variable)?.VarName, this);
			}
			else
			{
				TaskModel.Page.CreateStyle(this, type.Name);
				TaskModel.Page.CreateStyle(this, window.TaskData.taskPage.FileName + "." + type.Name);
				TaskModel.Page.CreateStyle(this, (this.DataContext as TaskModel.Variable)?.VarName, this);
			}
			this.AcceptsReturn = true;
		}
		/// <summary>
		/// EnableXPathKey is read only here, so changing it later affects FormatXPathKey but not
		/// FormatText.
		/// </summary>
		protected override void OnInitialized()
		{
			if (EnableXPathKey == true)
			{
				this.TextChanged -= FormatText;
				this.TextChanged += FormatText;
			}
			else
			{
				this.TextChanged -= FormatText;
			}
		}
		/// <summary>
		/// Does nothing until the control belongs to a visual tree, because the message is sent
		/// through it to the native window handle.
		/// </summary>
		public void Paste(string str)
		{
			if (VisualTree != null)
			{
				long data = VisualTree.SendMessage(new IntPtr(Hwnd), 0x0302, new IntPtr(0), new IntPtr(0));
			}
		}
		/// <summary>
		/// The type check guards the cast, so events raised by anything other than a TextBox are
		/// ignored.
		/// </summary>
		private void FormatXPathKey(CPF.CpfObject a, object b)
		{
			if (a is TextBox)
			{
				TextBox textBox = (CPF.Controls.TextBox)a;
				var compiledCode = new Method_CompiledCode();
				textBox.Text = compiledCode.A(0, textBox.Text);
			}
		}
		private void FormatText(CPF.CpfObject a, object b)
		{
			if (a is TextBox)
			{
				TextBox textBox = (CPF.Controls.TextBox)a;
				var compiledCode = new Method_CompiledCode();
				textBox.Text = compiledCode.A(0, textBox.Text);
			}
		}
	}
	[DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]

	public class TextBoxSingle : CPF.Controls.TextBox
	{
		/// <summary>
		/// Uses the same three-key styling as TextBoxMultiple but leaves AcceptsReturn unchanged,
		/// so the box stays single-line.
		/// </summary>
		protected override void InitializeComponent()
		{
			var type = this.GetType();
			var window = TaskDesign.QueryWindow(this);
			var style = TaskModel.Page.GetStyle(this);
			if (null != style)
			{
				style.ReloadStyle(type.Name);
				style.ReloadStyle(window.TaskData.taskPage.FileName + "." + type.Name);
				style.ReloadStyle((this.DataContext as TaskModel.Variable)?.VarName, this);
			}
			else
			{
				TaskModel.Page.CreateStyle(this, type.Name);
				TaskModel.Page.CreateStyle(this, window.TaskData.taskPage.FileName + "." + type.Name);
				TaskModel.Page.CreateStyle(this, (this.DataContext as TaskModel.Variable)?.VarName, this);
			}
		}
		/// <summary>
		/// Always subscribes, with no switch; remove-then-add keeps the handler from being attached
		/// twice.
		/// </summary>
		protected override void OnInitialized()
		{
			this.TextChanged -= FormatOnTextChanged;
			this.TextChanged += FormatOnTextChanged;
		}
		public void Paste(string str)
		{
			if (VisualTree != null)
			{
				long data = VisualTree.SendMessage(new IntPtr(Hwnd), 0x0302, new IntPtr(0), new IntPtr(0));
			}
		}
		private void FormatText(CPF.CpfObject a, object b)
		{
			if (a is TextBox)
			{
				TextBox textBox = (CPF.Controls.TextBox)a;
				var compiledCode = new Method_CompiledCode();
				textBox.Text = compiledCode.A(0, textBox.Text);
			}
		}
		private void FormatTextOnEdit(CPF.CpfObject a, object b)
		{
			if (a is TextBox)
			{
				TextBox textBox = (CPF.Controls.TextBox)a;
				var compiledCode = new Method_CompiledCode();
				textBox.Text = compiledCode.A(0, textBox.Text);
			}
		}
		private void FormatOnTextChanged(CPF.CpfObject a, object b)
		{
			if (a is TextBox)
			{
				TextBox textBox = (CPF.Controls.TextBox)a;
				var compiledCode = new Method_CompiledCode();
				textBox.Text = compiledCode.A(0, textBox.Text);
			}
		}
	}
	[DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]

	public class TextBoxXPath : CPF.Controls.TextBox
	{
		/// <summary>
		/// Uses the same styling sequence as the other text boxes, keyed on TextBoxXPath.
		/// </summary>
		protected override void InitializeComponent()
		{
			var type = this.GetType();
			var window = TaskDesign.QueryWindow(this);
			var style = TaskModel.Page.GetStyle(this);
			if (null != style)
			{
				style.ReloadStyle(type.Name);
				style.ReloadStyle(window.TaskData.taskPage.FileName + "." + type.Name);
				style.ReloadStyle((this.DataContext as TaskModel.Variable)?.VarName, this);
			}
			else
			{
				TaskModel.Page.CreateStyle(this, type.Name);
				TaskModel.Page.CreateStyle(this, window.TaskData.taskPage.FileName + "." + type.Name);
				TaskModel.Page.CreateStyle(this, (this.DataContext as TaskModel.Variable)?.VarName, this);
			}
		}
		protected override void OnInitialized()
		{
			this.TextChanged -= FormatOnTextChanged;
			this.TextChanged += FormatOnTextChanged;
		}
		private void FormatOnTextChanged(CPF.CpfObject a, object b)
		{
			if (a is TextBox)
			{
				TextBox textBox = (CPF.Controls.TextBox)a;
				var compiledCode = new Method_CompiledCode();
				textBox.Text = compiledCode.A(0, textBox.Text);
			}
		}
		private void FormatText(CPF.CpfObject a, object b)
		{
			if (a is TextBox)
			{
				TextBox textBox = (CPF.Controls.TextBox)a;
				var compiledCode = new Method_CompiledCode();
				textBox.Text = compiledCode.A(0, textBox.Text);
			}
		}
	}
	[DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]

	public class TreeViewItemTemplate : CPF.Controls.TreeViewItem
	{
		/// <summary>
		/// Styling follows the same general-to-specific key order, using TreeViewItemTemplate as
		/// the type name.
		/// </summary>
		protected override void InitializeComponent()
		{
			var type = this.GetType();
			var window = TaskDesign.QueryWindow(this);
			var style = TaskModel.Page.GetStyle(this);
			if (null != style)
			{
				style.ReloadStyle(type.Name);
				style.ReloadStyle(window.TaskData.taskPage.FileName + "." + type.Name);
				style.ReloadStyle((this.DataContext as TaskModel.Variable)?.VarName, this);
			}
			else
			{
				TaskModel.Page.CreateStyle(this, type.Name);
				TaskModel.Page.CreateStyle(this, window.TaskData.taskPage.FileName + "." + type.Name);
				TaskModel.Page.CreateStyle(this, (this.DataContext as TaskModel.Variable)?.VarName, this);
			}
		}
		/// <summary>
		/// Calls Q with false before the base layout pass and with true after it, so work can be
		/// done on both sides of layout.
		/// </summary>
		protected override void OnLayoutUpdated()
		{
			var beforeLayout = new Method_Control();
			beforeLayout.Q(this, false);
			base.OnLayoutUpdated();
			var afterLayout = new Method_Control();
			afterLayout.Q(this, true);
		}
		/// <summary>
		/// Stored as a CPF property value and not in a field, so it takes part in property change
		/// tracking.
		/// </summary>
		public Point EndPoint
		{
			get { return GetValue<Point>(); }
			set { SetValue(value); }
		}
		/// <summary>
		/// Both line visibilities default to Visible until set.
		/// </summary>
		[PropertyMetadata(Visibility.Visible)]
		public Visibility LineVisibility
		{
			get { return GetValue<Visibility>(); }
			set { SetValue(value); }
		}
		[PropertyMetadata(Visibility.Visible)]
		public Visibility HLineVisibility
		{
			get { return GetValue<Visibility>(); }
			set { SetValue(value); }
		}
	}
}

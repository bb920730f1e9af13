/*
 * A borderless white base form that translates itself and styles its child controls. When the
 * window handle is created, it translates its controls and any listed constant types through
 * TwLanguage.LanguageManager, using the language component's registry id. On load, it walks the
 * control tree and pushes the current style onto page views and buttons. The style defaults to
 * TwDefaultStyle and is applied only in OnLoad, so SetTwStyle must be called before the form
 * loads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Interfaces;
using BelreTo.Styles;

namespace BelreTo.Forms
{
	public class TwBlankForm : System.Windows.Forms.Form
	{
		public TwLanguageComponent LanguageComponent { get; set; }
		private ITwStyle _twStyle;
		private System.ComponentModel.IContainer components;

		public TwBlankForm()
		{
			this.InitializeComponent();
			this._twStyle = new TwDefaultStyle();
		}

		public void SetTwStyle(ITwStyle twStyle)
		{
			this._twStyle = twStyle;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			this.TranslateLanguage();
		}
		private void TranslateLanguage()
		{
			if (LanguageComponent != null){
				TwLanguage.LanguageManager.TranslateControls(this, LanguageComponent.RegistryId);
				TranslateConstantTypes();
			}
		}

		/// <summary>
		/// Assumes LanguageComponent is non-null. Names that do not resolve are skipped, and an
		/// exception for one type is logged while the loop continues with the rest.
		/// </summary>
		internal void TranslateConstantTypes()
		{
			string[] typeNames = LanguageComponent.TranslationStringsTypes;
			if (typeNames != null)
				for (int i = 0; i < typeNames.Length; i++)
				{
					string typeName = typeNames[i];
					try
					{
						Type type = GetType(typeName);
						if (type != null)
						{
							TwLanguage.LanguageManager.TranslateConstantClass(type, LanguageComponent.RegistryId);
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine("Constant-Types for recursive translation could not be found: " + ex.Message);
					}
				}
		}

		/// <summary>
		/// Type.GetType only finds non-qualified names in the calling assembly or mscorlib, so each
		/// loaded assembly is then searched by full name.
		/// </summary>
		public static Type GetType(string typeName)
		{
			var type = Type.GetType(typeName);
			if (type != null) return type;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = a.GetType(typeName);
				if (type != null)
					return type;
			}
			return null;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			RecursiveSetTwStyle(Controls);

		}

		private void RecursiveSetTwStyle(System.Windows.Forms.Control.ControlCollection controls)
		{
			if (!DesignMode)
				foreach (Control a in controls)
				{
					// Types are compared exactly, so subclasses of these controls are not matched
					// here.
					if (a.GetType() == typeof(TwFlatTabControl))
					{
						TwFlatTabControl tabControl = ((TwFlatTabControl)a);
						foreach (Control page in tabControl.TabPages)
						{
							RecursiveSetTwStyle(page.Controls);
						}
					}
					else if (a.GetType() == typeof(TwTabPageBase)
						|| a.GetType() == typeof(TwPageView))
					{
						((TwPageView)a).SetTwStyle(_twStyle);
					}
					else
					{
						if(a.GetType() == typeof(TwButton))
						{
							((TwButton)a).ApplyStyle(_twStyle);
						}
					}
					RecursiveSetTwStyle(a.Controls);
				}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(252, 263);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "TwForm1";
			this.Text = "TwForm1";
			this.ResumeLayout(false);

		}
	}
}

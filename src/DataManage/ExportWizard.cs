using CPF;
using CPF.Controls;
using CPF.Drawing;

namespace LRCJQ.DataManage
{
    /// <summary>
    /// The export pages' wizard: its pages (PageChildren) are shown one at a time, the one at
    /// SelectedIndex; 上一步/下一步 flip them while IsFlipOverButtonEnabled.
    /// </summary>
    public class ExportWizard : Control
    {
        readonly Button back = new Button { Content = "上一步" }, next = new Button { Content = "下一步" };

        public ExportWizard()
        {
            back.Click += (s, e) => SelectedIndex--;
            next.Click += (s, e) => ToNext(IsFlipOverButtonEnabled);
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { back, next } };
        }

        /// <summary>The pages (the wizard's children, from code or from a view).</summary>
        public UIElementCollection PageChildren => Children;

        public Thickness PageMargin { get => GetValue<Thickness>(); set => SetValue(value); }

        [PropertyMetadata(true)]
        public bool IsFlipOverButtonEnabled { get => GetValue<bool>(); set { SetValue(value); back.IsEnabled = next.IsEnabled = value; } }

        /// <summary>The database the export goes to.</summary>
        public string DatabaseName { get => GetValue<string>(); set => SetValue(value); }

        public int SelectedIndex
        {
            get => GetValue<int>();
            set
            {
                SetValue(Math.Clamp(value, 0, Math.Max(0, Children.Count - 1)));
                for (int i = 0; i < Children.Count; i++)
                {
                    Children[i].Visibility = i == SelectedIndex ? Visibility.Visible : Visibility.Collapsed;
                    if (Children[i] is ExportPage page) page.IsSelected = i == SelectedIndex;
                }
            }
        }

        /// <summary>Goes to the next page; the flip buttons then stay enabled or not as given.</summary>
        public void ToNext(bool flipEnabled)
        {
            SelectedIndex++;
            IsFlipOverButtonEnabled = flipEnabled;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            var chosen = Children.OfType<ExportPage>().FirstOrDefault(p => p.IsSelected);
            SelectedIndex = chosen != null ? Children.IndexOf(chosen) : SelectedIndex;
        }
    }

    /// <summary>One page of the wizard: its title and note, then its parts.</summary>
    public class ExportPage : StackPanel
    {
        public bool IsSelected { get; set; }

        public ExportPage SetContent(string title, string note)
        {
            Children.Insert(0, new TextBlock { Text = title + "\n" + note });
            return this;
        }

        public ExportPage AddChild(UIElement child)
        {
            Children.Add(child);
            return this;
        }
    }

    /// <summary>A list of the page's data, the page property named by Source (e.g. IListData), kept in step with it.</summary>
    public class PageDataList : ListBox
    {
        public string Source { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            for (var page = Parent; page != null; page = page.Parent)
                if (page.GetType().GetProperty(Source) != null)
                {
                    Bind(new UIProperty(nameof(ItemsSource)), page, Source);
                    return;
                }
        }
    }
}

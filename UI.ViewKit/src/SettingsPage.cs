using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Accordion;

namespace UI.ViewKit
{
    /// <summary>
    /// 설정창의 구조 트리에 붙이는 페이지 노드 하나와 그것이 속한 그룹.
    /// </summary>
    public sealed class SettingsSectionPage
    {
        public SettingsSectionPage(SettingsGroup group, SettingsPageNode node)
        {
            Group = group;
            Node = node;
        }
        public SettingsGroup Group { get; }
        public SettingsPageNode Node { get; }
    }

    /// <summary>설정 페이지 목록에서 지정 종류의 페이지를 꺼낸다.</summary>
    public static class SettingsSection
    {
        /// <summary>페이지 중 <typeparamref name="T"/>로 캐스팅되는 것을 입력 순서대로 낸다.</summary>
        public static IEnumerable<T> PagesOf<T>(IEnumerable<SettingsSectionPage> pages) where T : class
        {
            return pages.Select(p => p.Node.Page as T).Where(p => p != null);
        }
    }

    public static class SettingsPageHost
    {
        /// <summary>페이지마다 <see cref="ISettingsPage{T}.Load"/>를 부른다.</summary>
        public static void Load<T>(IEnumerable<ISettingsPage<T>> pages, T model)
        {
            foreach (var p in pages) p.Load(model);
        }

        /// <summary>
        /// 페이지마다 <see cref="ISettingsPage{T}.Commit"/>를 부른다. 첫 실패에서 멈추고
        /// 페이지가 돌려준 오류를 경고창에 보인 뒤 거짓을 돌려준다.
        /// </summary>
        public static bool Commit<T>(Window owner, string titleKey,
            IEnumerable<ISettingsPage<T>> pages, T model)
        {
            foreach (var p in pages)
            {
                string error;
                // A page that fails without giving a message still gets a generic warning text.
                if (!p.Commit(model, out error)) { Warn(owner, titleKey, error ?? ViewText.Str("Options_Msg_ReadFailed")); return false; }
            }
            return true;
        }

        /// <summary>
        /// 확인/취소 질문창. 확인을 누르면 참을 돌려준다.
        /// </summary>
        public static bool Confirm(Window owner, string messageKey, string titleKey)
        {
            return MessageBox.Show(owner, ViewText.Str(messageKey), ViewText.Str(titleKey),
                MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
        }

        /// <summary>제목 키와 문구로 경고창을 보인다.</summary>
        public static void Warn(Window owner, string titleKey, string message)
        {
            MessageBox.Show(owner, message, ViewText.Str(titleKey),
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// 설정창 구조 트리의 노드 하나. 페이지가 없으면 그룹 노드다.
    /// </summary>
    public sealed class SettingsPageNode
    {
        public SettingsPageNode(string title, FrameworkElement page)
        {
            Title = title;
            Page = page;
            Children = new System.Collections.ObjectModel.ObservableCollection<SettingsPageNode>();
        }

        /// <summary>트리에서 노드를 그릴 불투명도.</summary>
        public double NodeOpacity { get; set; } = 1.0;

        /// <summary>트리에서 노드를 그릴 글꼴 굵기.</summary>
        public FontWeight NodeWeight { get; set; } = FontWeights.Normal;

        public string Title { get; }

        /// <summary>
        /// 오른쪽 페이지 탭에 보일 이름. 비어 있으면 그룹 트리의 <see cref="Title"/>을 그대로 쓴다.
        /// </summary>
        public string TabTitle { get; set; }

        /// <summary>
        /// 실제로 쓰는 탭 이름. <see cref="TabTitle"/>이 비어 있으면 <see cref="Title"/>.
        /// </summary>
        public string ActualTabTitle { get { return string.IsNullOrEmpty(TabTitle) ? Title : TabTitle; } }

        /// <summary>하위 노드.</summary>
        public System.Collections.ObjectModel.ObservableCollection<SettingsPageNode> Children { get; }
        public FrameworkElement Page { get; }

        /// <summary>
        /// 페이지를 가진 첫 노드를 찾는다. 이 노드에 페이지가 있으면 자신을,
        /// 없으면 하위에서 깊이 우선으로 찾는다.
        /// </summary>
        public SettingsPageNode FirstWithPage()
        {
            // This is a pre-order search: the node itself wins over its children, and children are
            // tried in order.
            if (Page != null) return this;
            foreach (var child in Children)
            {
                SettingsPageNode found = child.FirstWithPage();
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>이 노드와 하위 전부를 깊이 우선 순서로. 페이지가 어떤 종류인지 읽을 때 쓴다.</summary>
        public IEnumerable<SettingsPageNode> Flatten()
        {
            yield return this;
            foreach (var child in Children)
                foreach (var node in child.Flatten()) yield return node;
        }

        /// <summary>하위 노드를 추가하고 자신을 돌려줘 선언을 이어 쓸 수 있게 한다.</summary>
        public SettingsPageNode WithChildren(params SettingsPageNode[] children)
        {
            if (children == null) return this;
            foreach (var child in children) Children.Add(child);
            return this;
        }

        public override string ToString() { return Title; }
    }

    /// <summary>
    /// 설정창의 구조 트리 선택에 따라 오른쪽 영역에 보일 페이지를 고른다.
    /// </summary>
    public sealed class SettingsPageNavigator
    {
        private readonly AccordionControl _tree;
        private readonly Action<SettingsPageNode> _show;
        private List<SettingsPageNode> _roots;
        private bool _suppress;

        /// <summary>오른쪽 영역이 ContentControl일 때</summary>
        public SettingsPageNavigator(AccordionControl tree, ContentControl host)
            : this(tree, node => host.Content = node.Page) { }

        /// <summary>
        /// 오른쪽 영역에 페이지를 보이는 방법을 대리자로 받는다.
        /// </summary>
        public SettingsPageNavigator(AccordionControl tree, Action<SettingsPageNode> show)
        {
            if (tree == null) throw new ArgumentNullException("tree");
            if (show == null) throw new ArgumentNullException("show");
            _tree = tree;
            _show = show;
            _tree.SelectedItemChanged += OnSelectedItemChanged;
        }

        /// <summary>트리 루트를 지정하고 첫 페이지를 보여준다.</summary>
        public void Bind(IEnumerable<SettingsPageNode> roots)
        {
            _roots = roots == null ? new List<SettingsPageNode>() : roots.ToList();
            _tree.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<SettingsPageNode>(_roots);
            // 그룹 노드가 루트가 될 수 있으니 페이지 있는 첫 노드를 찾아 연다
            foreach (SettingsPageNode root in _roots)
            {
                SettingsPageNode page = root.FirstWithPage();
                if (page != null) { Select(page); break; }
            }
        }

        /// <summary>
        /// 트리 전체에서 지정 종류로 캐스팅되는 페이지를 깊이 우선 순서로 낸다.
        /// </summary>
        public IEnumerable<T> Pages<T>() where T : class
        {
            if (_roots == null) return Enumerable.Empty<T>();
            return _roots.SelectMany(root => root.Flatten())
                .Select(node => node.Page as T).Where(page => page != null);
        }

        /// <summary>트리에서 항목을 선택해 페이지를 보여준다.</summary>
        public void Select(SettingsPageNode node)
        {
            if (node == null) return;
            // The flag stops the handler from reacting to the selection change made by this
            // method, which would otherwise show the page twice.
            _suppress = true;
            try
            {
                _tree.SelectedItem = node;
                _show(node);
            }
            finally { _suppress = false; }
        }

        private void OnSelectedItemChanged(object sender, AccordionSelectedItemChangedEventArgs e)
        {
            if (_suppress) return;
            var node = _tree.SelectedItem as SettingsPageNode;
            if (node == null) return;
            SettingsPageNode page = node.FirstWithPage();
            if (page == null) return;           // 페이지 없는 그룹 노드
            // 선택은 페이지 있는 노드에만 둔다.
            if (!object.ReferenceEquals(page, node)) Select(page);
            else _show(page);
        }
    }

    /// <summary>편집기 값(EditValue)을 숫자로 읽는 함수 모음</summary>
    public static class SettingsValueReader
    {
        public static bool TryDouble(object editValue, out double value)
        {
            value = 0.0; decimal parsed;
            if (!TryDecimal(editValue, out parsed)) return false;
            value = (double)parsed; return true;
        }

        public static bool TryUInt32(object editValue, out uint value)
        {
            value = 0u; decimal parsed;
            if (!TryDecimal(editValue, out parsed)) return false;
            // Values outside the range are rejected instead of wrapping; any fraction is cut off
            // by the cast, so 3.9 reads as 3.
            if (parsed < 0m || parsed > uint.MaxValue) return false;
            value = (uint)parsed; return true;
        }

        public static bool TryInt32(object editValue, out int value)
        {
            value = 0; decimal parsed;
            if (!TryDecimal(editValue, out parsed)) return false;
            // Same range check for int; the cast truncates toward zero.
            if (parsed < int.MinValue || parsed > int.MaxValue) return false;
            value = (int)parsed; return true;
        }

        /// <summary>읽지 못하면 경고창 문구를 <paramref name="error"/>에 넣고 거짓을 돌려준다.</summary>
        public static bool ReadUInt32(object editValue, string labelKey, out uint value, ref string error)
        {
            if (TryUInt32(editValue, out value)) return true;
            error = Failure(labelKey); return false;
        }

        public static bool ReadInt32(object editValue, string labelKey, out int value, ref string error)
        {
            if (TryInt32(editValue, out value)) return true;
            error = Failure(labelKey); return false;
        }

        public static bool ReadDouble(object editValue, string labelKey, out double value, ref string error)
        {
            if (TryDouble(editValue, out value)) return true;
            error = Failure(labelKey); return false;
        }

        private static string Failure(string labelKey)
        {
            return ViewText.Format("Settings_Msg_ReadFailed", ViewText.Str(labelKey));
        }

        // 문자열은 파싱하고, 그 외 값은 Convert로 decimal로 바꾼다.
        private static bool TryDecimal(object editValue, out decimal value)
        {
            value = 0m;
            if (editValue == null) return false;
            var text = editValue as string;
            // Text is parsed with the current thread culture after trimming spaces.
            if (text != null) return decimal.TryParse(text.Trim(), out value);
            // Non-text values such as boxed numbers are converted; anything that cannot be
            // converted reads as failure.
            try { value = Convert.ToDecimal(editValue); return true; }
            catch (Exception) { return false; }
        }
    }
}

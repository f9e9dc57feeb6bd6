using System;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;


namespace Cyvinix.Core1.Common.Pagination
{
	/// <summary>
	/// Builds one child node per page from a template and feeds each one its share of the
	/// transition between fromIndex and toIndex.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineTooltip(
"Работает в паре с PaginationScrollComponent, а также позволяет расширить простой PaginationComponent" +
"инидкацией текущей страницы и переходов между страницами в виде \"точек\"\n" +
"It works in tandem with PaginationComponent, and also allows you to extend a simple" +
"PaginationScrollComponent by indicating the current page and transitions between pages in the form of \"dots\"")]
	public class PaginationDotsProgressAcceptorComponent : CitronComponent<PaginationDotsProgressAcceptorComponent>,
		IPaginationProgressAcceptor
	{
		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
		double numberByProvider;
		string? oldTemplateScenePath = null;
		private event Action<int>? PageSelected;
		int fromIndex;
		int toIndex;
		double fraction;

		[YuzuMember]
		[YuzuCopyable]
		public Node? SavedTemplate { get; set; }

		event Action<int>? IPaginationProgressAcceptor.PageSelected
		{
			add => PageSelected += value;
			remove => PageSelected -= value;
		}

		public PaginationDotsProgressAcceptorComponent()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(
				true,false,FillState,OnStart);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			}
			else
			{
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			}
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			// Animated property changes such as TemplatePath are picked up here by asking the
			// helper to refill.
			fillStateHelper.ModelChanged(null);
		}

		private void OnStart()
		{
			// With a scene path set, the template comes from that scene, and the owner's first
			// child stays as an ordinary dot.
			if (!string.IsNullOrEmpty(templatePath))
				return;

			// Если нода уже была, то будет взята она.
			if (Owner.Nodes.FirstOrDefault() is not { } node)
				return;

			// The first child is detached and kept only as the template, so it is not counted as a
			// dot.
			node.Unlink();
			SavedTemplate = node;
		}

		void FillState(bool animated)
		{
			// если меньше или равно нуля, то надо просто убрать нижние точки.
			if (numberByProvider <= 0)
			{
				// A count of zero or less removes every dot. The deficit below is then zero or
				// negative, so nothing is cloned back.
				Owner.Nodes.Clear();
			}
			// если есть путь до темплейта и темплейт не такой же какой мы сохранили или нет его
			else if (!string.IsNullOrEmpty(templatePath) && oldTemplateScenePath != templatePath)
			{
				// The path is remembered so the scene loads only once per distinct path and not on
				// every refill.
				oldTemplateScenePath = templatePath;
				var templateScene = templatePath.LoadOrDefault<Node>(null, cache: false);
				SavedTemplate = templateScene;
				// если мы подгрузили темплейт, то все наши точки надо удалить,
				// точки внутри шаблона могут быть не нужны.
				Owner.Nodes.Clear();
			}

			// The count is truncated to int. For example, a count of 5 with 7 children gives -2,
			// and the last two children are removed.
			var deficit = (int)numberByProvider - Owner.Nodes.Count;
			if (SavedTemplate != null)
			{
				for (int i = 0; i < deficit; i++)
				{
					// Cloning only runs for a positive deficit; without a template the row cannot
					// grow.
					if (SavedTemplate.Clone() is { } clone)
						Owner.Nodes.Add(clone);
				}
			}
			if (deficit < 0)
			{
				Owner.Nodes.RemoveRange(Owner.Nodes.Count + deficit, -deficit);
			}

			// Out-of-range page indices skip the per-dot update entirely, so the dots keep their
			// previous state.
			if (Owner.Nodes.Count <= toIndex || Owner.Nodes.Count <= fromIndex)
				return;
			
			var nodesCount = Owner.Nodes.Count;
			for (int i = 0; i < nodesCount; i++)
			{
				var node = Owner.Nodes[i];
				var progressAcceptor = node.Components.Get<PaginationDotProgressAcceptorComponent>();

				var fraction = 0d;

				if (i == fromIndex)
				{
					fraction = this.fraction;
				}
				else if (i == toIndex)
				{
					// When source and target are the same page, that dot gets the raw fraction.
					// Otherwise the target gets 1 - fraction: with a fraction of 0.3, the from dot
					// gets 0.3 and the to dot gets 0.7.
					fraction = toIndex == fromIndex ? this.fraction : 1 - this.fraction;
				}

				// A single dot is filled as not visible, which plays its Hide marker.
				progressAcceptor?.FillState(i, fraction, nodesCount > 1, OnClicked);
			}
		}

		private void OnClicked(int index)
		{
			PageSelected?.Invoke(index);
		}

		void IPaginationProgressAcceptor.FillState(
			int count,
			int fromIndex,
			int toIndex,
			double fraction)
		{
			using (fillStateHelper.BeginTransaction())
			{
				// The int count is stored as a double, which is why FillState casts it back.
				fillStateHelper.SetField(ref this.numberByProvider, count,false);
				fillStateHelper.SetField(ref this.fromIndex, fromIndex,false);
				fillStateHelper.SetField(ref this.toIndex, toIndex,false);
				fillStateHelper.SetField(ref this.fraction, fraction,false);
			}
		}

		private string? templatePath;

		/// <summary>
		/// Yuzu Only
		/// </summary>
		/// <remarks>
		/// The path to the scene to be used as a template,
		/// if not specified, the first widget in the frame will be taken.<br/>
		/// Путь до сцены, которую использовать в качестве шаблона,
		/// если не задан, то будет взят первый виджет во фрейме.
		/// </remarks>
		[YuzuMember]
		[TangerineFileProperty("tan", "scene")]
		[TangerineTooltip(
			"Путь до сцены, которую использовать в качестве шаблона,\n" +
			"если не задан, то будет взят первый виджет во фрейме.\n\n" +
			"The path to the scene to be used as a template,\n" +
			"if not specified, the first widget in the frame will be taken.")]
		public string? TemplatePath
		{
			get => templatePath;
			[Obsolete("Yuzu Only")]
			set => this.SetAnimatedField(ref templatePath, value);
		}
	}
}

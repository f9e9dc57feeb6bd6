/*
 * Fills quest "cards" from a list of task descriptions. For each description with a quest id, it
 * looks the quest up in QuestManager, writes the quest type's name into every referenced text
 * target and its icon into every referenced widget, then runs an animation whose marker is the
 * number of descriptions. Filling is driven by fillStateHelper, which is created in the
 * constructor, started in OnBuilt, started or stopped as the widget enters or leaves the game, and
 * told of model changes on each animation tick, on every collection change and whenever a
 * description's references change. Each TaskDescription knows its owning widget through SetOwner
 * and passes lifecycle events on to its registered consumers. Three obsolete properties read
 * legacy single-task data into one extra description.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.QuestSystem;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem
{
    /// <summary>
    /// Saved data lives in TaskDescriptions and CountAnimationId; the three obsolete properties
    /// only take in legacy values during loading.
    /// </summary>
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Cut Scenes/")]
    public class CutSceneNewTaskWidget : CitronBaseFrame, IPropertyLocker
    {
        /// <summary>
        /// Legacy single-task quest id: the getter always returns null and DontSerialize returns
        /// false, so the value is read on load but never written back, and the setter routes it
        /// into the migration description.
        /// </summary>
        [YuzuMember]
        [TangerineIgnore]
        [YuzuSerializeIf(nameof(DontSerialize))]
        [System.Obsolete("For Migration Only")]
        public string QuestId
        {
            get
            {
                return null;
            }
            set
            {
                // The description is created lazily and added once, so QuestId,
                // TaskDescriptionReference and TaskIconReference from one legacy record all end up
                // on the same TaskDescription; adding it raises CollectionChanged, which makes
                // this widget its owner.
                if (migrationTaskDescription == null)
                {
                    migrationTaskDescription = new TaskDescription();
                    TaskDescriptions.Add(migrationTaskDescription);
                }

                migrationTaskDescription.QuestId = value;
            }
        }

        [YuzuMember]
        [TangerineIgnore]
        [YuzuSerializeIf(nameof(DontSerialize))]
        [System.Obsolete("For Migration Only")]
        public LimeReferenceHelper<ITextAcceptor> TaskDescriptionReference
        {
            get
            {
                return null;
            }
            set
            {
                if (migrationTaskDescription == null)
                {
                    migrationTaskDescription = new TaskDescription();
                    TaskDescriptions.Add(migrationTaskDescription);
                }

                // The legacy reference is synced into the description's existing readonly helper
                // rather than replacing it.
                migrationTaskDescription.taskDescriptionReferenceHelper.SyncSetWith(value);
            }
        }

        [YuzuMember]
        [TangerineIgnore]
        [YuzuSerializeIf(nameof(DontSerialize))]
        [System.Obsolete("For Migration Only")]
        public LimeReferenceHelper<Widget> TaskIconReference
        {
            get
            {
                return null;
            }
            set
            {
                if (migrationTaskDescription == null)
                {
                    migrationTaskDescription = new TaskDescription();
                    TaskDescriptions.Add(migrationTaskDescription);
                }

                migrationTaskDescription.taskIconReferenceHelper.SyncSetWith(value);
            }
        }

        #region YuzuMembers

        /// <summary>
        /// This is the YuzuSerializeIf condition of the three legacy properties; returning false
        /// keeps them out of saved data.
        /// </summary>
        [System.Obsolete("Yuzu Only")]
        public bool DontSerialize() => false;
        
        /// <summary>
        /// Kept inside the animation helper; the editor drop-down offers the ids returned by
        /// TangerineListAnimationIds.
        /// </summary>
        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
        [TangerineStaticProperty]
        [System.Obsolete("Yuzu Only")]
        public string CountAnimationId
        {
            get
            {
                return selectAnimationsHelper.DisplayAnimationId;
            }
            set
            {
                selectAnimationsHelper.DisplayAnimationId = value;
            }
        }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Данные которое нужны, чтобы правильно заполнить \"Карточки\".\nThe data that is needed to correctly fill in the \"Cards\".")]
        public ObservableCollection<TaskDescription> TaskDescriptions { get; private set; } = new ObservableCollection<TaskDescription>();

        #endregion
        
        /// <summary>
        /// Null until the first legacy setter runs; after that, every legacy setter writes into
        /// this same description.
        /// </summary>
        private TaskDescription migrationTaskDescription;
        private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper;
        private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;

        /// <summary>
        /// Every animation tick reports a model change to the fill helper.
        /// </summary>
        protected override void OnAnimated()
        {
            base.OnAnimated();
            fillStateHelper.ModelChanged();
        }

        /// <summary>
        /// CtorPartial passes this method to fillStateHelper as its fill callback. Descriptions
        /// with a null or empty QuestId are skipped here, but they still count toward the animation
        /// marker.
        /// </summary>
        private void FillState(bool animated)
        {
            foreach (var taskDescription in TaskDescriptions)
            {
                if (!string.IsNullOrEmpty(taskDescription.QuestId))
                {
                    var quest = QuestManager.Instance.GetQuest(taskDescription.QuestId);
                    foreach (var taskDescriptionLabel in taskDescription.taskDescriptionReferenceHelper.EnumerateReferencedInstances())
                    {
                        // A found quest shows its type name; an unknown id such as q7 produces the
                        // text Unknown "q7".
                        taskDescriptionLabel.Text = quest == null ? "Unknown \"" + taskDescription.QuestId + "\"" : quest.Type.Name;
                    }

                    foreach (var taskIcon in taskDescription.taskIconReferenceHelper.EnumerateReferencedInstances())
                    {
                        // A missing quest gets an empty SerializableTexture in place of an icon.
                        taskIcon.Texture = quest == null ? new SerializableTexture() : new SerializableTexture(quest.Type.IconPath);
                    }
                }
            }
            
            // The marker is the count of all descriptions: three entries try the marker "3", no
            // matter how many of them have a quest id.
            selectAnimationsHelper.TryRunAnimation(TaskDescriptions.Count.ToString(), AnimationExtensions.StartMode.IgnoreSameMarker);
        }

        public CutSceneNewTaskWidget()
        {
            // The handler is subscribed before CtorPartial creates fillStateHelper, hence the
            // null-conditional call; removed items are given a null owner, so their reference
            // callbacks no longer reach this widget.
            TaskDescriptions.CollectionChanged += (sender, args) =>
            {
                if (args.NewItems != null)
                {
                    foreach(TaskDescription taskDescription in args.NewItems)
                    {
                        taskDescription?.SetOwner(this);
                    }
                }

                if (args.OldItems != null)
                {
                    foreach(TaskDescription taskDescription in args.OldItems)
                    {
                        taskDescription?.SetOwner(null);
                    }
                }
                
                fillStateHelper?.ModelChanged();
            };
            
            selectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this);
            // CtorPartial must run in the constructor so fillStateHelper exists before OnBuilt,
            // OnAnimated or OnInGameChanged use it.
            CtorPartial();
        }
        
        public IEnumerable<(string, object)> TangerineListAnimationIds()
        {
            return selectAnimationsHelper.TangerineListAnimationIds();
        }
        
        protected override void OnBuilt()
        {
            base.OnBuilt();
            // Descriptions are marked built, and their consumers notified, before OnBuiltPartial
            // starts the fill helper.
            foreach (TaskDescription taskDescription in TaskDescriptions)
            {
                taskDescription.OnBuilt();
            }
            
            OnBuiltPartial();
        }
        
        protected override void OnInGameChanged()
        {
            base.OnInGameChanged();
            // Each description first passes the in-game change on to its consumers;
            // OnInGameChangedPartial then starts or stops the helper's OnInGame part.
            foreach (TaskDescription taskDescription in TaskDescriptions)
            {
                taskDescription.OnInGameChanged();
            }
            
            OnInGameChangedPartial();
        }

        /// <summary>
        /// Only external edits of Size are locked; every other property, and any internal edit,
        /// stays editable.
        /// </summary>
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal) {
            if (!isExternal)
                return false;
            switch (propertyName) {
                case nameof(Size): return true;
            }
            return false;
        }

        private void OnBuiltPartial()
        {
            fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
        }

        private void CtorPartial()
        {
            fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(true, false, FillState);
        }

        private void OnInGameChangedPartial()
        {
            if (IsInGamePattern.IsInGame(this, false))
            {
                fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
                return;
            }

            fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
        }

        /// <summary>
        /// Each description is the lifecycle provider for its own two reference helpers, which
        /// receive this instance in their constructors; it passes build, owner and in-game changes
        /// from the owning widget on to whichever consumers have registered.
        /// </summary>
        [TangerineTooltip("Данные которое нужны, чтобы правильно заполнить \"Карточку\" о квесте.\nThe data that is needed to correctly fill in the \"Card\" about the quest.")]
        public class TaskDescription : ICitronLifeCycleProvider
        {
            #region YuzuMembers

            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Id квеста из которого будут браться данные.\nQuest id from which data will be taken.")]
            public string QuestId
            {
                get
                {
                    return questId;
                }
                [System.Obsolete("Yuzu Only")]
                set
                {
                    questId = value;
                }
            }

            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Ссылка на ITextAcceptor названия задания.\nLink to ITextAcceptor task name.")]
            public LimeReferenceHelper<ITextAcceptor> TaskDescriptionReference
            {
                get
                {
                    return taskDescriptionReferenceHelper;
                }
                // The reference setters sync into the existing readonly helpers instead of
                // replacing them.
                [System.Obsolete("Yuzu Only")]
                set
                {
                    taskDescriptionReferenceHelper.SyncSetWith(value);
                }
            }

            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Ссылка на Widget иконки задания.\nLink to Widget task icon.")]
            public LimeReferenceHelper<Widget> TaskIconReference
            {
                get
                {
                    return taskIconReferenceHelper;
                }
                [System.Obsolete("Yuzu Only")]
                set
                {
                    taskIconReferenceHelper.SyncSetWith(value);
                }
            }

            #endregion

            internal readonly LimeReferenceHelper<ITextAcceptor> taskDescriptionReferenceHelper;
            internal readonly LimeReferenceHelper<Widget> taskIconReferenceHelper;
            private readonly List<ICitronLifeCycleConsumer> citronLifeCycleConsumers;
            /// <summary>
            /// Set by OnBuilt and never cleared; RegConsumer reads it so that late consumers are
            /// still told about the build.
            /// </summary>
            private bool isBuilt;
            private CutSceneNewTaskWidget owner;
            private string questId;

            public TaskDescription()
            {
                citronLifeCycleConsumers = new List<ICitronLifeCycleConsumer>();
                taskDescriptionReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "DescriptionLabel", ReferenceTargetPathTypeEnum.Relative, false, true, "", null, null, null);
                taskIconReferenceHelper = new LimeReferenceHelper<Widget>(this, "TaskIcon", ReferenceTargetPathTypeEnum.Relative, false, false, "", null, null, null);
                CtorPartial();
            }

            public void OnBuilt()
            {
                isBuilt = true;
                foreach (ICitronLifeCycleConsumer citronLifeCycleConsumer in citronLifeCycleConsumers)
                {
                    citronLifeCycleConsumer.OnBuilt();
                }
            }

            /// <summary>
            /// A repeated call with the same owner does nothing, so consumers get OnOwnerChanged
            /// only on a real change, including the change to null when the description is removed.
            /// </summary>
            public void SetOwner(CutSceneNewTaskWidget newOwner)
            {
                if (owner == newOwner)
                {
                    return;
                }

                owner = newOwner;
                foreach (ICitronLifeCycleConsumer citronLifeCycleConsumer in citronLifeCycleConsumers)
                {
                    citronLifeCycleConsumer.OnOwnerChanged();
                }
            }

            public void OnInGameChanged()
            {
                foreach (ICitronLifeCycleConsumer citronLifeCycleConsumer in citronLifeCycleConsumers)
                {
                    citronLifeCycleConsumer.OnInGameChanged();
                }
            }

            bool ICitronLifeCycleProvider.isOnAnimatedSupported()
            {
                return false;
            }

            /// <summary>
            /// Animated fields are not supported, as isOnAnimatedSupported says.
            /// </summary>
            bool ICitronLifeCycleProvider.SetAnimatedField<T>(ref T field, in T newValue)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// A consumer that registers after OnBuilt still receives OnBuilt, right after
            /// OnRegistered.
            /// </summary>
            void ICitronLifeCycleProvider.RegConsumer(ICitronLifeCycleConsumer consumer)
            {
                citronLifeCycleConsumers.Add(consumer);
                consumer.OnRegistered(this);
                if (isBuilt)
                {
                    consumer.OnBuilt();
                }
            }

            Node ICitronLifeCycleProvider.GetOwner()
            {
                return owner;
            }

            /// <summary>
            /// A description with no owner is never in game.
            /// </summary>
            bool ICitronLifeCycleProvider.IsInGame()
            {
                return owner != null && IsInGamePattern.IsInGame(owner, false);
            }

            private void CtorPartial()
            {
                // A change in either referenced target asks the owner's fill helper to refill the
                // cards; while there is no owner, the callback does nothing.
                taskDescriptionReferenceHelper.Resetup(null, null, () => owner?.fillStateHelper?.ModelChanged());
                taskIconReferenceHelper.Resetup(null, null, () => owner?.fillStateHelper?.ModelChanged());
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Solvelix.Common.Authorization;
using CyvaNex.Common.CloudSave;
using Quarenia.Network;
using Quarenia.Solvelix.Server.Requests;

namespace Cyvinix.Solvelix.Common.CloudSave
{
    /// <summary>
    /// Менеджер боксов Solvelix Server'а
    /// </summary>
    public partial class SolvelixServerBoxesManager : IRewardsProvider
    {
        public static SolvelixServerBoxesManager Instance { get; private set; }

        /// <summary>
        /// Периодичность обращения к Solvelix Server'у для проверки боксов
        /// </summary>
        private readonly TimeSpan checkBoxesDelay;

        /// <summary>
        /// Приоритет награды для <see cref="IRewardsProvider"/>
        /// </summary>
        private readonly int rewardSystemPriority;

        private ISubscription authorizationSubscription;
        private ISubscription storageSubscription;
        private ISubscription cloudSubscription;

        /// <summary>
        /// Для оповещения при изменении состояния
        /// </summary>
        private readonly FillStateHelper fillStateHelper;
        
        /// <summary>
        /// Для зарегистрированных парсеров боксов
        /// </summary>
        private readonly List<IBoxParser> registeredParsers = new List<IBoxParser>();

        /// <summary>
        /// Доступные для consume'a боксы
        /// </summary>
        private readonly List<(string Id, Action Handler)> forConsumingBoxes;

        /// <summary>
        /// Идентификатор сейва с которым работаем на данный момент
        /// </summary>
        private string requestForSaveId;

        /// <summary>
        /// Запрос боксов с сервера Solvelix
        /// </summary>
        private NetworkRequest<List<FindSavesResult>> boxesRequest;

        private SolvelixServerBoxesManager(TimeSpan checkBoxesDelay, int rewardSystemPriority)
        {
            this.checkBoxesDelay = checkBoxesDelay;
            this.rewardSystemPriority = rewardSystemPriority;

            forConsumingBoxes = new List<(string, Action)>();

            // FillStateInner is the single place where requests are made and boxes are parsed;
            // ModelChanged calls route here.
            fillStateHelper = new FillStateHelper(
                false,
                true,
                false,
                FillStateInner
            );
        }

        /// <summary>
        /// Активация сервиса
        /// </summary>
        public static void Activate(TimeSpan checkBoxesDelay, int rewardSystemPriority)
        {
            // Only one instance may exist; a second activation throws instead of replacing a
            // manager whose request and subscriptions are already live.
            if (Instance != null)
            {
                throw new InvalidOperationException("SolvelixServerBoxesManager already activated");
            }

            Instance = new SolvelixServerBoxesManager(checkBoxesDelay, rewardSystemPriority);
            Instance.Initialize();
        }

        /// <summary>
        /// Регистрация нового парсера боксов
        /// </summary>
        public void RegisterParser(IBoxParser parser)
        {
            // Later-registered parsers are asked first when boxes are parsed.
            registeredParsers.Add(parser);

            // Перепарсим боксы после регистрации нового парсера
            fillStateHelper.ModelChanged(null, false);
        }

        private void FillStateInner(bool animated)
        {
            #region Requesting

            // Сейв сменился. Перезапрашиваем боксы
            if (requestForSaveId != SolvelixAuthorization.Instance.SaveId)
            {
                // Удаляем старый запрос
                boxesRequest?.Dispose();
                forConsumingBoxes.Clear();

                // The id is taken before the null check, so after logout it becomes null, the old
                // request is disposed above and no new one is made; a later login differs from
                // null and starts a new request.
                requestForSaveId = SolvelixAuthorization.Instance.SaveId;

                if (requestForSaveId != null)
                {
                    // Создаем запрос
                    boxesRequest = NetworkManager.Instance.ExecuteRequest(
                        new FindSavesAction(new FindSavesInfo(requestForSaveId, Enumerable.Empty<string>(), Enumerable.Empty<FindSavesInfo.IdInfo>())),
                        FindSavesAction.DefaultHandler,
                        new RequestParams(
                            BatchingType.Batch,   // Пакетирование запроса позволяет быстрее отдавать данные в любой части игры, где не критично иметь актуальный аккаунт
                            CachingType.ForceUpdate,
                            () => SolvelixAuthorization.Instance.SaveId, // Определяет аккаунт, запрос с текущим идентификатором аккаунта
                            ClearMethod.GCAfterComplete,
                            new CompoundRepeatStrategy(
                                // Длительная проверка для подхвата боксов из среды или иным аккаунтом
                                RepeatRequestStrategies.FixedInterval(
                                    false,
                                    checkBoxesDelay,
                                    -1
                                ),

                                // Короткая серия проверок при запуске - подхватим свои боксы потерянные при крэше и т.д.
                                RepeatRequestStrategies.ExponentialBackoff(
                                    true,
                                    TimeSpan.FromSeconds(1),
                                    2,
                                    -1
                                )
                            )
                        )
                    );
                    // Every change of the request, including each repeat from the strategies
                    // above, re-runs this method, which is what turns new server data into
                    // consumable boxes.
                    boxesRequest.Changed += _ =>
                    {
                        fillStateHelper.ModelChanged(null, false);
                    };
                }
            }

            #endregion

            #region Processing

            // Обработка боксов
            if (boxesRequest?.IsCompeteSuccessful ?? false)
            {
                // Текущий аккаунт
                var currentBoxes = boxesRequest.Response.FirstOrDefault(s => s.SaveId == requestForSaveId)?.Boxes;

                // Everything below runs only once the response holds an entry for the save being
                // worked with; a missing entry or null box map leaves forConsumingBoxes with
                // whatever the previous pass put there.
                if (currentBoxes != null)
                {
                    // Загрузка состояния сервиса
                    var storage = AsyncStorage2<SharedStorage>.Instance.Get<Storage>();

                    // Очищаем от уже применённых
                    if (storage.AppliedBoxIds.Any(boxId => !currentBoxes.ContainsKey(boxId)))
                    {
                        // Applied ids that the server no longer returns are dropped so the stored
                        // set does not grow without bound. The check runs first so storage is
                        // written only when something actually changes.
                        AsyncStorage2<SharedStorage>.Change<Storage>(
                            (ref Storage changedStorage) =>
                                changedStorage.AppliedBoxIds.RemoveWhere(boxId => !currentBoxes.ContainsKey(boxId)),
                            true
                        );
                    }


                    // Boxes whose applied mark is already in the last uploaded cloud save can be
                    // deleted on the server, because the record of their use will survive a
                    // reinstall or device change. Boxes applied only locally are kept until that
                    // upload happens.
                    var uploadedStorage = CloudSaveManager.Instance.LastUploadedSave?.Get<Storage>();
                    if (uploadedStorage != null)
                    {
                        List<string> toErase = null;
                        foreach (var uploadedAppliedBoxId in uploadedStorage.AppliedBoxIds)
                        {
                            if (currentBoxes.ContainsKey(uploadedAppliedBoxId))
                            {
                                if (toErase == null)
                                {
                                    toErase = new List<string>();
                                }

                                toErase.Add(uploadedAppliedBoxId);
                            }
                        }

                        if (toErase != null)
                        {
                            DeleteBoxes(requestForSaveId, toErase.ToArray());
                        }
                    }

                    // Удаляем уже применённые из парсинга
                    var boxesToParse = currentBoxes.ToDictionary(p => p.Key, p => p.Value);
                    foreach (var appliedBoxId in storage.AppliedBoxIds)
                    {
                        // A copy is filtered so the dictionary held in the request response keeps
                        // every box for later passes.
                        boxesToParse.Remove(appliedBoxId);
                    }

                    // Подготовка к парсингу
                    forConsumingBoxes.Clear();
                    // TryRead reads each box into a new object, or null when the JSON is bad.
                    ServerBox serverBox = default;
                    foreach (var rawServerBox in boxesToParse)
                    {
                        var result = PersistenceLibrary.ForPureJson.TryRead(rawServerBox.Value, out serverBox);

                        // Boxes that fail to parse or have no type are skipped, and the raw data
                        // stays in the response.
                        if (result && serverBox.Type != ServerBoxType.None)
                        {
                            var rawBox = new RawServerBox(rawServerBox.Key, (int)serverBox.Type, serverBox.Amount, serverBox.Content, serverBox.DeviceId, serverBox.SenderId, rawServerBox.Value);

                            // Parsers are asked newest first, so a parser registered later takes
                            // priority over earlier ones for the same box, and the first non-null
                            // handler wins.
                            for (int i = registeredParsers.Count - 1; i >= 0; i--)
                            {
                                var handlerInfo = registeredParsers[i].TryGetBoxHandler(rawBox);
                                if (handlerInfo != null)
                                {
                                    forConsumingBoxes.Add((rawBox.Id, handlerInfo));
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Удаление боксов с сервера
        /// </summary>
        private void DeleteBoxes(string saveId, string[] boxesIds)
        {
            if (boxesIds.Length == 0)
            {
                return;
            }

            // The deletion is dropped if the player switched save since the ids were collected, so
            // boxes of one save are never deleted under another.
            if (SolvelixAuthorization.Instance.SaveId != saveId)
            {
                return;
            }

            // Success re-runs the box request so deleted boxes disappear from the list and the
            // next pass sees the new state.
            NetworkManager.Instance.ExecuteRequest<object>(
                new DeleteBoxesAction(saveId, boxesIds),
                (ServerResponseHandler<object>)DeleteBoxesAction.DefaultHandler,
                new RequestParams(
                    BatchingType.NoBatch,  // Требуем быстрого удаления боксов
                    CachingType.NoCache,
                    () => SolvelixAuthorization.Instance.SaveId, // Определяет аккаунт, запрос с текущим идентификатором аккаунта
                    ClearMethod.GCAfterComplete,
                    null // Нет повторных запросов
                )
            ).Changed += r =>
            {
                if (r.IsCompeteSuccessful)
                {
                    // Перезапрашиваем список боксов
                    boxesRequest?.Repeat();
                }
            };
        }

        private void ApplyBox(string boxId)
        {
            var handled = false;
            // Every entry with this id runs its handler; the id is recorded as applied only if at
            // least one ran, so an id no longer in the list, for example after a refill, is not
            // marked.
            for (int i = forConsumingBoxes.Count - 1; i >= 0; i--)
            {
                var pair = forConsumingBoxes[i];
                if (pair.Id == boxId)
                {
                    pair.Handler();
                    handled = true;
                }
            }

            // Recording the id makes the next fill remove the box from parsing, and once the mark
            // reaches the cloud save the box is deleted on the server.
            if (handled)
            {
                // Обновляем состояние сервиса
                AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.AppliedBoxIds.Add(boxId), true);
            }
        }

        Reward IRewardsProvider.ConsumeReward(Type rewardConsumerId, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
        {
            // A null consumer type accepts any caller; otherwise only the boxes consumer type gets
            // a reward.
            if (rewardConsumerId != null && rewardConsumerId != typeof(SolvelixServerBoxesConsumerId))
            {
                return null;
            }

            // For an empty list FirstOrDefault returns a default tuple with both fields null,
            // which is how "no box" is detected here.
            var box = forConsumingBoxes.FirstOrDefault();
            if (box.Id != null || box.Handler != null)
            {
                // The box is not removed from the list here; it stays until applied and a later
                // fill excludes it.
                return new RewardImpl(this, box.Id);
            }

            return null;
        }

        Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerId, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
        {
            return null;
        }

        public class DelegatableBoxParser : IBoxParser
        {
            private readonly Func<RawServerBox, Action> parser;

            public DelegatableBoxParser(Func<RawServerBox, Action> parser)
            {
                this.parser = parser;
            }

            public Action TryGetBoxHandler(RawServerBox rawBox)
            {
                return parser?.Invoke(rawBox);
            }
        }

        /// <summary>
        /// Сырые данные серверного бокса в том виде, в котором они приходят с сервера
        /// </summary>
        public class RawServerBox
        {
            /// <summary>
            /// Id бокса
            /// </summary>
            public readonly string Id;

            /// <summary>
            /// Индекс типа бокса
            /// </summary>
            public readonly int BoxTypeIndex;

            /// <summary>
            /// Количество
            /// </summary>
            public readonly int Amount;

            /// <summary>
            /// Тело бокса
            /// </summary>
            public readonly string Content;

            /// <summary>
            /// Идентификатор устройства, отправившего бокс
            /// </summary>
            public readonly string DeviceId;

            /// <summary>
            /// Идентификатор аккаунта, для которого создан бокс
            /// </summary>
            public readonly string SenderId;

            /// <summary>
            /// Сырая строка, содержащая информацию о боксе
            /// </summary>
            public readonly string RawBoxString;

            public RawServerBox(string id, int boxTypeIndex, int amount, string content, string deviceId, string senderId, string rawBoxString)
            {
                Id = id;
                BoxTypeIndex = boxTypeIndex;
                Amount = amount;
                Content = content;
                DeviceId = deviceId;
                SenderId = senderId;
                RawBoxString = rawBoxString;
            }
        }

        /// <summary>
        /// Класс-наследник награды
        /// </summary>
        private class RewardImpl : Reward
        {
            private readonly SolvelixServerBoxesManager manager;
            private readonly string boxId;

            public RewardImpl(SolvelixServerBoxesManager manager, string boxId) :
                base(null)
            {
                this.manager = manager;
                this.boxId = boxId;
            }

            protected override void OnApplied()
            {
                manager.ApplyBox(boxId);
            }

            public override Fragment CreatePresenter()
            {
                return null;
            }
        }

        /// <summary>
        /// Стейт сервиса
        /// </summary>
        private class Storage : IAsyncStorage2Member
        {
            /// <summary>
            /// Список идентификаторов боксов, применённых в текущем аккаунте
            /// </summary>
            [Yuzu.YuzuMember]
            public HashSet<string> AppliedBoxIds = new HashSet<string>();

            public IAsyncStorage2Member Clone()
            {
                // The set is copied so a cloned snapshot and the live state do not share one
                // HashSet.
                var clone = (Storage)MemberwiseClone();
                clone.AppliedBoxIds = new HashSet<string>(AppliedBoxIds);
                return clone;
            }

            public void OnChanged()
            {
            }
        }

        /// <summary>
        /// Идентификатор потребителя наград из боксов Solvelix Server'а
        /// </summary>
        public class SolvelixServerBoxesConsumerId : IRewardConsumerId
        {
        }

        /// <summary>
        /// Implementations return null for boxes they do not handle so the next parser can be
        /// tried.
        /// </summary>
        public interface IBoxParser
        {
            /// <summary>
            /// Обработчик для полученного бокса. Null в случае, если бокс не принадлежит данному парсеру
            ///
            /// В случае, если обработчик вернул null - проверка происходит для следующих обработчиков
            /// </summary>
            Action TryGetBoxHandler(RawServerBox rawBox);
        }

        private void HandleInitUserAuthorization(Type _)
        {
            fillStateHelper.ModelChanged(null, false);
        }

        private void HandleChanged(NetworkRequest<List<FindSavesResult>> _)
        {
            fillStateHelper.ModelChanged(null, false);
        }

        private bool IsCurrentRequestedSaveId(FindSavesResult s)
        {
            return s.SaveId == requestForSaveId;
        }
    }
}

/*
 * Loads every purchase type once from a scene file and indexes it by Id, and exposes the list and
 * lookups through a single static instance. Activate builds the instance and then loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyvaNex.Common.ShopSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.InGamePurchaseSystem
{
	public class InGamePurchaseTypesManager
	{
		public static InGamePurchaseTypesManager Instance { get; private set; }

		private readonly InGamePurchaseTypes inGamePurchaseTypes;
		private readonly Dictionary<string, InGamePurchaseType> inGamePurchaseTypeById;
		private readonly string purchaseTypePath;

		private InGamePurchaseTypesManager(string purchaseTypePath)
		{
			this.purchaseTypePath = purchaseTypePath;
			inGamePurchaseTypes = new InGamePurchaseTypes();
			inGamePurchaseTypeById = new Dictionary<string, InGamePurchaseType>();
		}
		
		private void Initialize()
		{
			// The loaded order is kept in Types, and GetInGamePurchaseTypes returns it in that
			// order.
			Lime.Node.Load(purchaseTypePath, inGamePurchaseTypes);
			foreach (var type in inGamePurchaseTypes.Types)
			{
				// A duplicate or null Id in the file makes Add throw, which stops activation
				// partway.
				inGamePurchaseTypeById.Add(type.Id, type);
			}
		}

		public ReadOnlyCollection<InGamePurchaseType> GetInGamePurchaseTypes()
		{
			// The read-only wrapper reflects the live list and does not take a copy.
			return inGamePurchaseTypes.Types.AsReadOnly();
		}
		
		public InGamePurchaseType GetInGamePurchaseType(string id)
		{
			// An unknown id returns null. A null id throws, because Dictionary rejects null keys.
			inGamePurchaseTypeById.TryGetValue(id, out var purchaseType);
			return purchaseType;
		}

		public static void Activate(string purchaseTypePath)
		{
			if(Instance != null)
			{
				throw new InvalidOperationException("InGamePurchaseTypesManager already activated");
			}

			Instance = new InGamePurchaseTypesManager(purchaseTypePath);
			Instance.Initialize();
		}
	}
}

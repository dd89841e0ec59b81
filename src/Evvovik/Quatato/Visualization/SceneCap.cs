/*
 * Keeps one scene model for each pairing of a data item and a scene. Models are built through an
 * abstract factory whenever a data item or a scene is added, so the set stays complete whichever
 * comes first. Models are stored per data item in a dictionary, and a separate list records data
 * items in the order they were added. Removing a data item or a scene disposes its models. The
 * two-parameter subclass adds one empty data item in its constructor, so each scene gets a single
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Quatato.Visualization
{
	public abstract class SceneCap<TScene, TSceneCapData, TSceneModel> : SceneCapBase<TScene>
		where TScene : Scene
		where TSceneCapData : class
		where TSceneModel : SceneModel<TScene>
	{
		#region Methods

		protected abstract TSceneModel OnCreateSceneModel(TScene scene, TSceneCapData data);

		public void AddData(TSceneCapData data)
		{
			// Duplicate data items are rejected, because the dictionary below holds only one model
			// list per item.
			if (m_Data.Contains(data))
			{
				throw new InvalidOperationException("data was already added to scene model. (Type: " + data.GetType().ToString() + ")");
			}

			m_Data.Add(data);
			// The list must exist before models are created, since AddSceneModel indexes the
			// dictionary directly and would throw KeyNotFoundException for a missing key.
			m_SceneModels[data] = new List<TSceneModel>();

			foreach (TScene scene in m_Scenes)
			{
				CreateSceneModel(scene, data);
			}
		}

		public override void AddScene(TScene scene)
		{
			base.AddScene(scene);

			// A new scene gets one model per data item already added, so with two data items it
			// gets two models.
			foreach (TSceneCapData data in m_Data)
			{
				CreateSceneModel(scene, data);
			}
		}

		public override void Activate()
		{
			ForeachSceneModel((sceneModel) =>
			{
				sceneModel.Activate();
			});
			m_bActive = true;
		}

		public override void Deactivate()
		{
			ForeachSceneModel((sceneModel) =>
			{
				sceneModel.Deactivate();
			});
			m_bActive = false;
		}

		public TSceneModel GetSceneModel(TSceneCapData data, TScene scene)
		{
			// Throws KeyNotFoundException for a data item that was never added, and returns null
			// when that data item has no model for the scene.
			return m_SceneModels[data].Where(vm => vm.Scene == scene).FirstOrDefault();
		}

		public IList<TSceneModel> GetSceneModels(TScene scene)
		{
			// Flattens every data item's list and keeps the models whose Scene matches the given
			// scene, which gives at most one per data item.
			return m_SceneModels
				.SelectMany(sceneModelList => sceneModelList.Value, (sceneModelList, sceneModel) => new { sceneModelList, sceneModel })
				.Where(c => c.sceneModel.Scene == scene)
				.Select(c => c.sceneModel)
				.ToList();
		}

		public IList<TSceneModel> GetSceneModels(TSceneCapData data)
		{
			List<TSceneModel> sceneModels;
			if (m_SceneModels.TryGetValue(data, out sceneModels))
			{
				// Returns the stored list itself, so changes a caller makes to it change this
				// object's state.
				return sceneModels;
			}
			else
			{
				return new List<TSceneModel>();
			}
		}

		public IList<TSceneModel> GetAllSceneModels()
		{
			IEnumerable<TSceneModel> enumerable = new List<TSceneModel>();

			foreach (List<TSceneModel> sceneModels in m_SceneModels.Values)
			{
				enumerable = enumerable.Concat(sceneModels);
			}

			return enumerable.ToList();
		}

		public void RemoveAllData()
		{
			// Runs backwards because RemoveData shrinks m_Data on each pass.
			for (int i = m_Data.Count - 1; i >= 0; --i)
			{
				RemoveData(m_Data[i]);
			}
		}

		public void RemoveData(TSceneCapData data)
		{
			if (!m_Data.Contains(data))
			{
				throw new InvalidOperationException("data not contained in SceneModel");
			}

			IList<TSceneModel> sceneModels = GetSceneModels(data);
			// Models are disposed but left in the list, and the whole list is dropped from the
			// dictionary just after.
			for (int i = sceneModels.Count - 1; i >= 0; --i)
			{
				sceneModels[i].Dispose();
			}

			m_SceneModels.Remove(data);
			m_Data.Remove(data);
		}

		public override void RemoveScene(TScene scene)
		{
			IList<TSceneModel> sceneModels = GetSceneModels(scene);
			for (int i = sceneModels.Count-1; i >= 0; --i)
			{
				// The flattened list does not record which data item each model came from, so each
				// model is removed from every list.
				foreach (List<TSceneModel> models in m_SceneModels.Values)
				{
					models.Remove(sceneModels[i]);
				}
				sceneModels[i].Dispose();
			}

			base.RemoveScene(scene);
		}

		protected void AddSceneModel(TSceneModel vm, TSceneCapData data)
		{
			m_SceneModels[data].Add(vm);
		}

		private void CreateSceneModel(TScene scene, TSceneCapData data)
		{
			TSceneModel vm = OnCreateSceneModel(scene, data);
			AddSceneModel(vm, data);
		}

		private void ForeachSceneModel(Action<TSceneModel> action)
		{
			foreach (List<TSceneModel> sceneModels in m_SceneModels.Values)
			{
				foreach (TSceneModel sceneModel in sceneModels)
				{
					action(sceneModel);
				}
			}
		}
		#endregion Methods
		#region Fields

		protected List<TSceneCapData> m_Data = new List<TSceneCapData>();
		protected Dictionary<TSceneCapData, List<TSceneModel>> m_SceneModels = new Dictionary<TSceneCapData, List<TSceneModel>>();

		#endregion Fields
	}

	public abstract class SceneCap<TScene, TSceneModel> : SceneCap<TScene, SceneCapDataEmpty, TSceneModel>
		where TScene : Scene
		where TSceneModel : SceneModel<TScene>
	{
		#region Methods

		protected abstract TSceneModel OnCreateSceneModel(TScene scene);

		/// <summary>
		/// Hiding with new only works at compile time, so a call made through a base-typed
		/// reference still runs the base AddData.
		/// </summary>
		public new void AddData(SceneCapDataEmpty data)
		{
			throw new NotSupportedException("Calling of AddData in this class is not allowed. Until a better design has been found, you will be getting this slight hint if you try.");
		}

		public TSceneModel GetSceneModel(TScene scene)
		{
			return base.GetSceneModel(m_DataEmpty, scene);
		}

		new public void RemoveAllData()
		{
			throw new NotSupportedException("Calling of RemoveAllData in this class is not allowed. Until a better design has been found, you will be getting this slight hint if you try.");
		}

		new public void RemoveData(SceneCapDataEmpty data)
		{
			throw new NotSupportedException("Calling of RemoveData in this class is not allowed. Until a better design has been found, you will be getting this slight hint if you try.");
		}

		/// <summary>
		/// Passes the base factory call on to the one-argument version and drops the empty data
		/// item.
		/// </summary>
		sealed override protected TSceneModel OnCreateSceneModel(TScene scene, SceneCapDataEmpty data)
		{
			return OnCreateSceneModel(scene);
		}
		#endregion Methods
		#region Constructors

		public SceneCap()
			: base()
		{
			// Registers the single data item, so each scene added later gets exactly one model.
			base.AddData(m_DataEmpty);
		}
		#endregion Constructors
		#region Fields

		SceneCapDataEmpty m_DataEmpty = new SceneCapDataEmpty();

		#endregion Fields
	}
}

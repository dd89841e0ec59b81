/*
 * Holds configuration for scene models. A 2D model adds a settable filter callback, and the config
 * records a scene's target renderer and interactor groups with their priorities.
 */
using System;

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// A 2D scene model with an optional filter callback over QuatatoFilterData.
  /// </summary>
  public abstract class SceneModel2D<TScene> : SceneModel<TScene>
	  where TScene : Scene
  {
	protected SceneModel2D(SceneModelConfig<TScene> config) : base(config)
	{
	}

	/// <summary>
	/// Null until assigned.
	/// </summary>
	public Action<Utilities.QuatatoFilterData> FilterFunction
	{
	  get;
	  set;
	}
  }

  public class SceneModelConfigBase
  {
	public RendererGroupList TargetRendererGroup { get; private set; }

	public InteractorGroup TargetInteractorGroup { get; private set; }

	public PriorityInfo RendererPriority { get; private set; }

	public PriorityInfo InteractorPriority { get; private set; }

	public Scene Scene { get; private set; }
	
	/// <summary>
	/// Arguments are stored as given, without checks; the renderer group comes before the
	/// interactor group.
	/// </summary>
	public SceneModelConfigBase(Scene scene,
		RendererGroupList targetRendererGroup, InteractorGroup targetInteractorGroup,
		PriorityInfo rendererPriority, PriorityInfo interactorPriority)
	{
			Scene = scene;
		TargetInteractorGroup = targetInteractorGroup;
		TargetRendererGroup = targetRendererGroup;
		RendererPriority = rendererPriority;
		InteractorPriority = interactorPriority;
	}
  }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace VelnoLin.Presentation.Controls.ObjectInspection
{
    /// <summary>
    ///     A (reflection based) node for inspection.
    /// </summary>
    public partial class InspectionNodeViewModel
    {
	    private readonly object _instance;
	    private readonly Type _instanceType;

	    public InspectionNodeViewModel(object instance, string memberName, Type instanceType)
	    {
		    _instance = instance;
		    _instanceType = instanceType;
		    MemberName = memberName;
	    }

	    /// <summary>
        ///     The value of this member.
        /// </summary>
        public string Value => _instance.ToString();

        /// <summary>
        ///     The name of this member.
        /// </summary>
	    public string MemberName
	    {
            get => _memberName;
		    private set
		    {
			    _memberName = value;
		    }
	    }

        private string _memberName;

        /// <summary>
        ///     The type name of this member.
        /// </summary>
        public string TypeName => _instanceType.Name;

        /// <summary>
        ///     The child nodes for this member.
        /// </summary>
        public IEnumerable<InspectionNodeViewModel> Children
        {
            get
            {
	            // Strings are IEnumerable of char, so they are stopped here along with primitives
	            // and null markers to show as leaves with no child nodes.
	            if (_instanceType.IsPrimitive || typeof(string).IsAssignableFrom(_instanceType) || _instance is NullReference)
		            return Enumerable.Empty<InspectionNodeViewModel>();

	            if (typeof(IEnumerable).IsAssignableFrom(_instanceType))
	            {
		            try
		            {
			            // enumerate safely
			            var enumerableInstance = ((IEnumerable)_instance).OfType<object>();

			            var tokenSource = new CancellationTokenSource();
			            var cancellationToken = tokenSource.Token;
			            // The whole sequence is materialized on a pool thread so an endless or
			            // blocking enumerator cannot hang the caller; Take(300) only limits the
			            // nodes built afterwards.
			            var aTask = Task.Factory.StartNew(() => enumerableInstance.ToList(), cancellationToken);

			            // Wait returns false on timeout instead of throwing; the outcome is read
			            // from Status. Cancel only stops a task that has not started, so a hung
			            // enumeration keeps its pool thread.
			            aTask.Wait(TimeSpan.FromSeconds(3));
			            if (aTask.Status == TaskStatus.RanToCompletion)
			            {
				            return aTask.Result
					            .Take(300)
					            .Select(instance => new InspectionNodeViewModel(instance, string.Empty, NullReference.WrapIfNecessary(instance).GetType()))
					            .ToArray();
			            }

			            // request cancellation and yield exceptional result
			            tokenSource.Cancel();
			            // A timeout leaves Exception null, giving "UNKNOWN"; a faulted enumeration
			            // gives the AggregateException message.
			            return new[]
			            {
				            new InspectionNodeViewModel(new PropertyGetError(aTask.Exception?.Message ?? "UNKNOWN"), "Enumeration Results",
					            _instanceType)
			            };
		            }
		            catch (Exception ex)
		            {
			            return
				            new[]
				            {
					            new InspectionNodeViewModel(new PropertyGetError(ex.Message), "Enumeration Results", _instanceType)
				            };
		            }
	            }

	            return _instanceType
		            .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
		            .Select(propertyInfo =>
		            {
                        // Guard against deadlocks when accessing UI thread properties from other threads.
			            try
			            {
				            InspectionNodeViewModel nodeInspection;
				            // DispatcherObject properties are read on the calling thread; other
				            // objects go through the three second watchdog.
				            var instance = _instance is DispatcherObject
					            ? propertyInfo.GetValue(_instance)
					            : CreateVmInTask(() => propertyInfo.GetValue(_instance));

				            nodeInspection = new InspectionNodeViewModel(
					            instance,
					            propertyInfo.Name,
					            propertyInfo.PropertyType);

				            return nodeInspection;
			            }
			            catch (Exception e)
			            {
				            // A failing getter becomes an error node under the property's own
				            // name, so one bad property does not drop its siblings.
				            return new InspectionNodeViewModel(
					            new PropertyGetError(e.Message),
					            propertyInfo.Name,
					            propertyInfo.PropertyType);
			            }
		            }).ToArray();
            }
        }

        /// <summary>
        ///     Create an inspection node while monitoring for hangs.
        /// </summary>
        /// <param name="taskAction"></param>
        /// <returns></returns>
        private object CreateVmInTask(Func<object> taskAction)
        {
            // Guard against deadlocks when accessing UI thread properties from background threads
            var tokenSource = new CancellationTokenSource();
            var cancellationToken = tokenSource.Token;

            var aTask = Task.Factory.StartNew(taskAction, cancellationToken);

            // With a three second limit per property, a type with several hanging getters can
            // block for three seconds each.
            aTask.Wait(TimeSpan.FromSeconds(3));
            if (aTask.Status == TaskStatus.RanToCompletion)
                return aTask.Result;

            // request cancellation and return error marker to show in the inspection tree
            tokenSource.Cancel();
            return new PropertyGetError(aTask.Exception?.Message ?? "UNKNOWN");
        }
    }
}

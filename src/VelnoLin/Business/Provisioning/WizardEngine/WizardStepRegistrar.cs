/*
 * Keeps wizard steps in registration order and answers lookups by key plus first, next and
 * previous navigation. Register assigns each prototype the next integer index. Navigation resolves
 * the key to its index and steps one index forward or back, returning null at either end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    public class WizardStepRegistrar<TWizardExecutionContext>
    {
        /// <summary>
        /// Keys are registration indexes 0, 1, 2 and so on, contiguous because nothing is ever
        /// removed, so a key also equals its position in the list.
        /// </summary>
        private readonly SortedList<int, WizardStepPrototype<TWizardExecutionContext>> _wizardStepPrototypes = new SortedList<int, WizardStepPrototype<TWizardExecutionContext>>();

        public WizardStepRegistrar<TWizardExecutionContext> Register(
            string key,
            string name,
            Func<TWizardExecutionContext, IWizardStepViewModel> viewModelFactory,
            Func<TWizardExecutionContext, Func<IStateData>> acquireStateData,
            Func<TWizardExecutionContext, Func<IStateData>, WizardStepDescriptor, Task<Response>> enterStep,
            Func<TWizardExecutionContext, WizardStepDescriptor, Task<WizardEngine.StepRedirectionInfo>> leaveStep)
        {
            // Key, name and view model factory are required, but acquireStateData may be null and
            // is stored as given.
            Assertion.NotNullOrWhiteSpace(key, () => key);
            Assertion.NotNullOrWhiteSpace(name, () => name);
            Assertion.NotNull(viewModelFactory, () => viewModelFactory);

            // A missing enter handler defaults to immediate success, and a missing leave handler
            // defaults to success with no redirect. The engine can therefore always invoke both
            // handlers without null checks.
            enterStep = enterStep ?? ((executionContext, getStateData, currentStep) => Task.FromResult(new Response() { Succeeded = true }));
            leaveStep = leaveStep ?? ((executionContext, currentStep) => Task.FromResult(new WizardEngine.StepRedirectionInfo(false, new Response { Succeeded = true })));
            // Duplicate keys are not rejected, so FindItem will only ever return the earliest
            // registration with a given key.
            _wizardStepPrototypes.Add(GetNextIndex(), new WizardStepPrototype<TWizardExecutionContext>
            {
                Descriptor = new WizardStepDescriptor(key, name),
                ViewModelFactory = viewModelFactory,
                AcquireStateData = acquireStateData,
                EnterStep = enterStep,
                LeaveStep = leaveStep
            });
            return this;
        }

        /// <summary>
        /// Returns a fresh list in registration order, so callers cannot modify the internal
        /// collection through it.
        /// </summary>
        public IReadOnlyCollection<WizardStepPrototype<TWizardExecutionContext>> WizardStepPrototypes => _wizardStepPrototypes.Values.ToList();

        public WizardStepPrototype<TWizardExecutionContext> Get(string key)
        {
            return FindItem(key).Value;
        }

        public WizardStepPrototype<TWizardExecutionContext> GetFirst()
        {
            return _wizardStepPrototypes.Count == 0
                ? null
                : _wizardStepPrototypes.First().Value;
        }

        /// <summary>
        /// On an empty registrar this returns null before the key lookup, so an unregistered key
        /// throws only when steps exist.
        /// </summary>
        public WizardStepPrototype<TWizardExecutionContext> GetNext(string currentKey)
        {
            if (_wizardStepPrototypes.Count == 0)
            {
                return null;
            }

            var item = FindItem(currentKey);
            // The last-item check relies on contiguous keys: with three steps indexed 0 to 2, the
            // step at index 2 equals Count - 1 and yields null. The step at index 1 yields the
            // step at index 2.
            return item.Key == _wizardStepPrototypes.Count - 1 // Is last item?
                ? null 
                : _wizardStepPrototypes[item.Key + 1];
        }

        public WizardStepPrototype<TWizardExecutionContext> GetPrevious(string currentKey)
        {
            if (_wizardStepPrototypes.Count == 0)
            {
                return null;
            }

            var item = FindItem(currentKey);
            return item.Key == 0 // Is first item?
                ? null
                : _wizardStepPrototypes[item.Key - 1];
        }

        private int GetNextIndex()
        {
            // Appending after the highest existing key keeps indexes contiguous, for example 0, 1,
            // 2 and then 3.
            return _wizardStepPrototypes.Count == 0
                ? 0
                : _wizardStepPrototypes.Keys[_wizardStepPrototypes.Count-1] + 1; // Key of last item + 1.
        }

        private KeyValuePair<int, WizardStepPrototype<TWizardExecutionContext>> FindItem(string key)
        {
            // When no step matches, FirstOrDefault yields a default pair whose Value is null,
            // which is why the null test below detects a missing step.
            var item = _wizardStepPrototypes.FirstOrDefault(i => i.Value.Descriptor.Key == key);
            if (item.Value == null)
            {
                throw new FenterixInvalidOperationException($"Wizard step '{key}' is not registered.");
            }

            return item;
        }
    }
}

/*
 * Keeps wizard steps in a linked list and moves a current node along it. The wizard's AddStep adds
 * the first step and makes it current, and each returned chain link accepts exactly one further
 * step whose input type is the previous output type. Going forward hands the current result to the
 * next step and moves only if that step accepts it; going back skips transient steps. Each move
 * raises notifications for CurrentStep, CanGoBack and CanGoNext.
 */
using System;
using System.Collections.Generic;
using Elvotix.Environment.TestTool.Common;
using Elvotix.Environment.TestTool.Common.Extensions;

namespace Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard
{
    public abstract class LinearWizard
        : Wizard
    {
        /// <summary>
        /// Typing the link by TInput lets the compiler check that each added step consumes the
        /// previous step's output type.
        /// </summary>
        private sealed class StepsChain<TInput>
            : IWizardStepsChain<TInput>
            where TInput : class
        {
            private readonly LinearWizard _wizard;
            private bool _used;

            public StepsChain(LinearWizard wizard)
            {
                _wizard = wizard;
            }

            public IWizardStepsChain<TOutput> AddStep<TOutput>(IWizardStep<TInput, TOutput> step)
                where TOutput : class
            {
                // A link adds one step only; a second AddStep on the same link throws, which keeps
                // the list linear.
                if (_used)
                    throw new InvalidOperationException();

                // Throws InvalidCastException if the step does not also implement
                // IPreviousStep<object>.
                _wizard.Steps.AddLast((IPreviousStep<object>) step);
                _used = true;

                return new StepsChain<TOutput>(_wizard);
            }
        }

        private LinkedListNode<IPreviousStep<object>>? _currentStep;

        protected LinearWizard()
        {
            Steps = new LinkedList<IPreviousStep<object>>();
        }

        public override IWizardStepsChain<TOutput> AddStep<TOutput>(IWizardStep<object, TOutput> step)
        {
            // Only the first step comes through the wizard itself; calling this again throws even
            // when steps were added through the chain.
            if (Steps.Count > 0)
                throw new InvalidOperationException();

            var node = new LinkedListNode<IPreviousStep<object>>((IPreviousStep<object>) step);

            Steps.AddLast(node);
            // The first step becomes current at once; before any AddStep, CurrentStep, CanGoBack
            // and CanGoNext dereference a null node and throw.
            CurrentStepNode = node;

            return new StepsChain<TOutput>(this);
        }

        public LinkedList<IPreviousStep<object>> Steps { get; }

        public override IPreviousStep<object> CurrentStep => _currentStep!.Value!;

        public override bool CanGoBack => CurrentStepNode.Previous is not null;

        /// <summary>
        /// Needs a next node and the current step's CanProceed; whether the next step accepts the
        /// result is known only when GoNext calls Advance.
        /// </summary>
        public override bool CanGoNext => CurrentStepNode.Next is not null
                                          && CurrentStepNode.Value is not null
                                          && CurrentStepNode.Value.CanProceed;

        public override void GoBack()
        {
            // Example: with steps A, B (transient) and C current, going back lands on A.
            var potential = CurrentStepNode.Previous;

            // Transient steps are skipped when going back. If every earlier step is transient,
            // or there is none, the current step stays.
            while (potential is not null
                   && potential.Value!.IsTransient)
            {
                potential = potential.Previous;
            }

            if (potential is null)
                return;

            CurrentStepNode = potential;
        }

        public override void GoNext()
        {
            var potential = CurrentStepNode.Next;

            if (potential is null)
                return;

            // The current step's result is handed to the next step before the current node moves,
            // since Advance reads CurrentStep; a step that rejects it is not entered.
            if (!Advance(potential.Value!))
                return;

            CurrentStepNode = potential;
        }

        private LinkedListNode<IPreviousStep<object>> CurrentStepNode
        {
            get => _currentStep!;
            set
            {
                // Assigning the same node raises no notifications.
                if (ReferenceEquals(_currentStep, value))
                    return;

                _currentStep = value;
                RaisePropertyChanged(nameof(CurrentStep));
                RaisePropertyChanged(nameof(CanGoBack));
                RaisePropertyChanged(nameof(CanGoNext));
            }
        }
    }
}

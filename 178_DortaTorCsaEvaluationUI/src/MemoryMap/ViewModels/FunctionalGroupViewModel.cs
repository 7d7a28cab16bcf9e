/*
 * Wraps a memory map functional group as a tree of view models: the constructor builds each child
 * recursively, and each level holds the flattened registers of its whole subtree. Setting
 * NameFilter pushes the same filter down every level and makes each level re-raise
 * FunctionalGroups, whose getter hides children with no matching register or bit field. Dirty
 * state bubbles upward, because each parent listens to its children's PropertyChanged and
 * recomputes IsDirty from them. Dispose unhooks those listeners before disposing the children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Events;
using DortaTor.Csa.UI.Services;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    public sealed class FunctionalGroupViewModel : MemoryMapElementViewModelBase<IFunctionalGroup>
    {
        private readonly MemoryMapViewModel memoryMapViewModel;
        private readonly IFunctionalGroup functionalGroup;
        /// <summary>
        /// Direct children only; deeper levels are held by those children.
        /// </summary>
        private readonly List<FunctionalGroupViewModel> functionalGroups = new List<FunctionalGroupViewModel>();
        /// <summary>
        /// Flattened list with this group's own registers first, then each child's full list in
        /// child order, so every ancestor's list also holds every descendant register.
        /// </summary>
        private readonly List<IRegister> registers = new List<IRegister>();

        private string nameFilter;
        private bool isDirty;
        private bool disposed;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="functionalGroup">The functionalGroup element</param>
        /// <param name="memoryMap">The memory map view model</param>
        [Obsolete("EventMediator should be supplied")]
        public FunctionalGroupViewModel(IFunctionalGroup functionalGroup, MemoryMapViewModel memoryMap) 
            : this(functionalGroup, memoryMap, new UISafeEventMediator())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="functionalGroup">The functionalGroup element</param>
        /// <param name="memoryMap">The memory map view model</param>
        /// <param name="mediator">An event mediator</param>
        public FunctionalGroupViewModel(IFunctionalGroup functionalGroup, MemoryMapViewModel memoryMap, EventMediator mediator) : base(functionalGroup, mediator)
        {
            this.memoryMapViewModel = memoryMap;
            this.functionalGroup = functionalGroup;
            this.registers.AddRange(this.Element.Registers);
            // A child's constructor builds its whole subtree first, so vm.Registers already
            // includes grandchildren when it is appended here; for group A with 2 registers, child
            // B with 3 and grandchild C with 1, A's list has 6.
            functionalGroup.FunctionalGroups.ToList().ForEach(g =>
            {
                var vm = new FunctionalGroupViewModel(g, this.memoryMapViewModel, mediator);
                // The handler reacts to any property change from a child, not just IsDirty.
                vm.PropertyChanged += FunctionalGroupViewModelOnPropertyChanged;
                this.functionalGroups.Add(vm);
                this.registers.AddRange(vm.Registers);
            });
        }

        /// <summary>
        /// Gets name
        /// </summary>
        public string FunctionalGroupName { get { return this.functionalGroup.Name; } }

        /// <summary>
        /// Gets the name filter
        /// </summary>
        public string NameFilter 
        { 
            get => this.nameFilter;
            internal set
            {
                this.nameFilter = value;
                this.functionalGroups.ForEach(g =>
                {
                    // Each child's setter recurses, so the whole subtree shares one filter.
                    g.NameFilter = value;
                });
                // Raised for FunctionalGroups because that getter is what applies the filter; on a
                // child this also triggers the parent's handler, which only recomputes IsDirty.
                this.OnPropertyChanged(nameof(FunctionalGroups));
            }
        }

        /// <summary>
        /// Gets the collection of child FunctionalGroupViewModels
        /// </summary>
        public IEnumerable<FunctionalGroupViewModel> FunctionalGroups
        {
            get
            {
                var groups = this.functionalGroups.AsEnumerable();
                if(!string.IsNullOrEmpty(this.nameFilter))
                {
                    // A child stays visible if any register in its subtree has the filter text in
                    // its name or in one of its bit field names, ignoring case; e.g. filter "ctrl"
                    // keeps a child holding register "MainCTRL". The query is lazy and is
                    // re-evaluated on each enumeration.
                    groups = groups.Where(g => g.Registers.Any(r => r.Name.IndexOf(this.nameFilter, StringComparison.OrdinalIgnoreCase) >= 0 || r.GetBitFieldsWithinElement(true).Any(bf => bf.Name.IndexOf(this.nameFilter, StringComparison.OrdinalIgnoreCase) >= 0)));
                }
                return groups;
            }
        }

        /// <summary>
        /// True when this group or any descendant has a register.
        /// </summary>
        public bool HasRegisters => this.registers.Count > 0;

        /// <summary>
        /// Gets the collection of Registers within this group
        /// </summary>
        public IEnumerable<IRegister> Registers => this.registers.AsReadOnly();

        public bool IsDirty
        {
            get => this.isDirty;
            internal set
            {
                // The equality check stops repeated notifications, so an unchanged value does not
                // re-run the parents' handler chain.
                if(this.isDirty != value)
                {
                    this.isDirty = value;
                    this.OnPropertyChanged(nameof(IsDirty));
                }
            }
        }
        
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Whether we are disposing the object.</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && !this.disposed)
                {
                    // Unhook first so that disposing a child cannot call back into this group's
                    // handler.
                    this.functionalGroups.ForEach(r => { r.PropertyChanged -= this.FunctionalGroupViewModelOnPropertyChanged; });

                    this.functionalGroups.ForEach(r => { r.Dispose(); });
                }
            }
            finally
            {
                // Set in finally so a later call skips the cleanup even if a child's Dispose
                // threw; the base Dispose still runs on every call.
                this.disposed = true;
            }
            
            base.Dispose(disposing);
        }

        private void FunctionalGroupViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Uses the full child list, so a dirty child hidden by the name filter still marks
            // this group dirty.
            this.IsDirty = this.functionalGroups.Any(r => r.IsDirty);
        }
    }
}

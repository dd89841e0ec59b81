/*
 * Stores the saved layout of one dockable view: its Id, dock state, capabilities, current size,
 * floating window bounds, and size limits for the docked and floating states.
 */
using System;
using System.Diagnostics;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Marked serializable, and the debugger shows it by Id and CurrentState; renaming a property
    /// changes the member names used in its serialized form.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("DockableViewConfiguration - Id = {Id}; State = {CurrentState}")]
    public class DockableViewConfiguration
    {
        #region Properties (23) 
    
        public string Id { get; set; }
    
        /// <summary>
        /// Uses the same DockAbleViewState values that DockModel checks for Docked and Floating.
        /// </summary>
        public DockAbleViewState CurrentState { get; set; }
    
        public double CurrentHeight { get; set;}
    
        public double CurrentWidth { get; set; }
    
        public bool IsDockAble { get; set; }
    
        public bool IsFloatAble { get; set; }
    
        public bool IsActive { get; set; }
    
        public bool IsPanelResizeAble { get; set; }
    
        public bool IsWindowResizeAble { get; set; }
    
        public double FloatingWindowLeft { get; set; }
    
        public double FloatingWindowWidth { get; set; }
    
        public double FloatingWindowHeigth { get; set; }
    
        public double FloatingWindowTop { get; set; }
    
        public int FloatingMinHeight { get; set; }
    
        public int FloatingMaxHeight { get; set; }
    
        public double FloatingMinWidth { get; set; }
    
        public double FloatingMaxWidth { get; set; }
    
        public double DockedMinHeight { get; set; }
    
        public double DockedMaxHeight { get; set; }
    
        public double DockedMinWidth { get; set; }
    
        public double DockedMaxWidth { get; set; }
    
        #endregion Properties 
    }
}

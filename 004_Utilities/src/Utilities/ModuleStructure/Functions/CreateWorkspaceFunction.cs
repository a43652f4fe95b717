/*
 * Names a function that creates a workspace, pairing a declared workspace Type with a factory
 * delegate. Each CreateWorkspace call runs the factory again. WorkspaceType is stored alone and is
 * never checked against what the factory returns.
 */
using System;
using Utilities.MVVM;

namespace Utilities.ModuleStructure.Functions
{
    public class CreateWorkspaceFunction : Function
    {
        public delegate IMultiViewWorkspace CreateWorkspaceDelegate();

        private readonly CreateWorkspaceDelegate createWorkspaceDelegate;
        public Type WorkspaceType { get; private set; }
        
        public IMultiViewWorkspace CreateWorkspace()
        {
            return createWorkspaceDelegate();
        }

        public CreateWorkspaceFunction(string systemName, Type workspaceType, CreateWorkspaceDelegate createWorkspace)
            : base(systemName)
        {
            WorkspaceType = workspaceType;
            createWorkspaceDelegate = createWorkspace;
        }
    }
}

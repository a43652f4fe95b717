/*
 * Menu entries that pair a caption and two images with a module function. ItemBase stores the
 * caption and images. FunctionItem adds an abstract Function and exposes its SystemName.
 * CreateWorkspaceItem supplies a CreateWorkspaceFunction built from a system name, a workspace
 * type and a factory. It wraps the factory so that every workspace it returns takes the menu
 * caption as its DisplayName. The Icon and Bitmap constructors convert their images with
 * ModuleUtilites.ConvertToBitmapImage and then chain to the BitmapImage constructor.
 */
using System;
using System.Drawing;
using System.Windows.Media.Imaging;
using Utilities.ModuleStructure.Functions;
using Utilities.Utils;

namespace Utilities.Menu.Functions
{
    public class ItemBase : IItemBase
    {
        public string MenuCaption { get; private set; }

        public BitmapImage BigImage { get; private set; }

        public BitmapImage SmallImage { get; private set; }

        /// <summary>
        /// Leaves both images null. Only subclasses can call it.
        /// </summary>
        protected ItemBase(string caption)
        {
            MenuCaption = caption;
        }

        public ItemBase(string caption, BitmapImage bigImage, BitmapImage smallImage)
        {
            MenuCaption = caption;
            BigImage = bigImage;
            SmallImage = smallImage;
        }
    }

    public abstract class FunctionItem : ItemBase, IModuleFunction
    {
        /// <summary>
        /// SystemName reads through this property, so overrides must return a non-null function
        /// before SystemName is used.
        /// </summary>
        public abstract Function Function { get; }

        /// <summary>
        /// No constructor here assigns it, so it keeps the enum's default value until set.
        /// </summary>
        public MenuItemType MenuItemType { get; set; }

        protected FunctionItem(string caption, BitmapImage bigImage, BitmapImage smallImage)
            : base(caption, bigImage, smallImage)
        {
        }

        public string SystemName
        {
            get { return Function.SystemName; }
        }
    }

    public class CreateWorkspaceItem : FunctionItem
    {
        private readonly CreateWorkspaceFunction _function;

        public override Function Function
        {
            get { return _function; }
        }

        public CreateWorkspaceItem(string caption, string systemName,
            BitmapImage bigImage, BitmapImage smallImage,
            Type workspaceType,
            CreateWorkspaceFunction.CreateWorkspaceDelegate createWorkspace)
            : base(caption, bigImage, smallImage)
        {
            // createWorkspace is not called here. The wrapper calls it later, then sets the
            // result's DisplayName to this item's caption before returning it.
            _function = new CreateWorkspaceFunction(systemName, workspaceType, () =>
            {
                var workspace = createWorkspace();
                workspace.DisplayName = caption;
                return workspace;
            });
        }

        /// <summary>
        /// Converts both icons to BitmapImage in the chained call, before the main constructor
        /// runs.
        /// </summary>
        public CreateWorkspaceItem(string caption, string systemName,
            Icon bigImage, Icon smallImage,
            Type workspaceType,
            CreateWorkspaceFunction.CreateWorkspaceDelegate createWorkspace)
            : this(caption, systemName,
            ModuleUtilites.ConvertToBitmapImage(bigImage), ModuleUtilites.ConvertToBitmapImage(smallImage),
            workspaceType, createWorkspace)
        {
        }

        public CreateWorkspaceItem(string caption, string systemName,
            Bitmap bigImage, Bitmap smallImage,
            Type workspaceType,
            CreateWorkspaceFunction.CreateWorkspaceDelegate createWorkspace)
            : this(caption, systemName,
            ModuleUtilites.ConvertToBitmapImage(bigImage), ModuleUtilites.ConvertToBitmapImage(smallImage),
            workspaceType, createWorkspace)
        {
        }
    }
}

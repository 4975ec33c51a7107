using System.Drawing;

namespace MeterFramework.Gui
{
	public class GuiFolder : GuiUnit
	{
        /// <summary>
        /// Создает объект типа <see cref="GuiFolder"/> и настраивает команды графического интерфейса.
        /// </summary>
        /// <param name="measurement">
        /// Экземпляр <see cref="GuiMeasurement"/>, 
        /// к которому принадлежит объект <see cref="GuiFolder"/>.
        /// </param>
        public GuiFolder(GuiMeasurement measurement, string objType)
            : base(measurement)
        {
            _ObjectType = objType;  			
		}

        /// <summary>
        /// Изображение для папки с активными сигналами.
        /// </summary>
        private static readonly Image _ActiveIcon = GuiResources.ICO24_ActiveFolder;

        /// <summary>
        /// Изображение для папки с неактивными сигналами.
        /// </summary>
        private static readonly Image _InactiveIcon = GuiResources.ICO24_DisabledFolder;

        /// <summary>
        /// Получает изображение для папки с активными сигналами.
        /// </summary>
        public override Image ActiveIcon
        {
            get { return _ActiveIcon; }
        }

        /// <summary>
        /// Получает изображение для папки с неактивными сигналами.
        /// </summary>
        public override Image InactiveIcon
        {
            get { return _InactiveIcon; }
        }

        /// <summary>
        /// Задает условие отображения папки:
        /// папка отображается если имеются вложенные в нее объекты.
        /// </summary>
        protected override bool ActiveIconCondtion
        {
            // An empty folder always shows the disabled icon. One child or more switches it to the
            // active icon.
            get { return ChildCount > 0; }
        }
        protected override void ProcessOnLocalChanged(GuiMessage msg)
        {
            // The base handling runs first. The extra notification below then follows the usual
            // processing of the same message.
            base.ProcessOnLocalChanged(msg);

            // Adding or removing a child can flip ChildCount across zero. Raising SettingsChanged
            // makes the tree re-read ActiveIconCondtion and redraw the folder icon.
            if (msg.Value == EnumGuiUnitChangeType.ChildAdded ||  msg.Value == EnumGuiUnitChangeType.ChildRemoved)
            {
                GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged, null, false);
            }
                
        }
    }
}

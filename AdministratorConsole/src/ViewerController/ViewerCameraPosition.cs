namespace AdministratorConsole.Models.ViewerController
{
    /// <summary>
    /// A named camera of the model viewer (a room's or a view's): where it stands and where it
    /// looks.
    /// </summary>
    public class ViewerCameraPosition
    {
        public string Name { get; set; }
        public double[] Position { get; set; }
        public double[] Target { get; set; }
    }
}

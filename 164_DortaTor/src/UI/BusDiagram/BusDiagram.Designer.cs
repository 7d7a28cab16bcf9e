namespace DortaTor.UI.BusDiagram
{
    partial class BusDiagram
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}

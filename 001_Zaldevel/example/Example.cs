// Example: Zaldevel.dll as a library for other programs. It moves a viewport camera with
// CwViewportCamera's navigation and prints where it ends, then shows a PropertyGrid whose
// HatchStyle property drops down EditorHatchStyle's list of hatch styles.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SelviZa.LinearAlgebra;
using Zaldevel;

class Example
{
    public class Fill
    {
        [Editor(typeof(EditorHatchStyle), typeof(UITypeEditor))]
        public HatchStyle HatchStyle { get; set; } = HatchStyle.Cross;
    }

    [STAThread]
    static void Main()
    {
        CwViewportCamera camera = new CwViewportCamera();
        camera.SetWidthAndHeight(800, 600);
        camera.SetViewpoint(new Point3D(10, -20, 15), new Point3D(0, 0, 0), new Vector3D(0, 0, 1), 45);
        // drags from the centre of the 800 x 600 image
        Vector2D centre = new Vector2D(400, 300);
        camera.PanView(centre, new Vector2D(450, 300));
        camera.RotateAroundTarget(centre, new Vector2D(500, 300), Vector3D.ZAxis, true);
        camera.RotateAroundEye(centre, new Vector2D(400, 350), Vector3D.ZAxis, true);
        camera.ScaleAtTarget(0.5);
        camera.ScaleAtPoint(2, new Vector2D(200, 150));
        Console.WriteLine("moved:  eye {0}, target {1}", camera.Origin, camera.Target);
        camera.ViewBox(new Point3D(-5, -5, 0), new Point3D(5, 5, 3), 0.1);
        Console.WriteLine("framed: eye {0}, target {1}", camera.Origin, camera.Target);

        Form form = new Form { Text = "Hatch style", Width = 320, Height = 240 };
        form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = new Fill() });
        Application.Run(form);
    }
}

/*
 * Keeps one shared registry of mouse tools keyed by integer tool flag, with the current tool
 * object and the current flag tracked separately. Assigning CurrentTool registers the tool and
 * resets the one it replaces, while UpdateTool switches the active flag, resetting the old flag's
 * tool and initializing the new one. Tools in the section, slice and hide-inside/outside families
 * are each registered under every flag of their family, so one object serves the whole family.
 */
using System.Collections.Generic;
using Zaldevel;
using SelviZa.CloudWorx;
using NavisDockPanePlugin.Navisworks_API;

internal class Controller
{
    private Controller.Impl mpImpl;

    public Controller()
    {
        this.mpImpl = new Controller.Impl();
    }

    public CustomTool CurrentTool {
        get => this.mpImpl.mpCurrentTool;
        set
        {
            // Registration happens first; AddTool silently ignores null and any flag already
            // present, so the first tool stored for a flag keeps it.
            this.mpImpl.AddTool(value);
            CustomTool tool = this.mpImpl.mpCurrentTool;
            // Re-assigning a tool with the same flag does not reset the current one; switching to
            // null or to a different flag does.
            if (tool != null && (value == null || tool.ToolFlag != value.ToolFlag))
            {
                this.mpImpl.mpCurrentTool.Reset();
            }

            this.mpImpl.mpCurrentTool = value;
        }
    }

    public int CurrentToolFlag {
        get
        {
            CustomTool t = this.mpImpl.mpCurrentTool;
            // Returns 0 when no tool is set.
            return t != null ? t.ToolFlag : 0;
        }
    }

    public bool Updating {
        get
        {
            Controller.Impl i = this.mpImpl;
            // Is true only while UpdateTool is resetting the old tool and initializing the new
            // one.
            return i != null && i.mbIsUpdating;
        }
    }

    public static Controller Global {
        // Reading this runs Impl's static constructor, which creates the shared instance once.
        get => Controller.Impl.spController;
    }

    public static bool IsHideInOutTool(int toolFlag)
        => toolFlag == (int)MouseToolFlag.HIDE_INSIDE || toolFlag == (int)MouseToolFlag.HIDE_OUTSIDE;

    public static bool IsSectionTool(int toolFlag)
        => toolFlag == (int)MouseToolFlag.SECTION_X_LEFT || toolFlag == (int)MouseToolFlag.SECTION_X_RIGH || toolFlag == (int)MouseToolFlag.SECTION_Y_FRONT || toolFlag == (int)MouseToolFlag.SECTION_Y_BACK || toolFlag == (int)MouseToolFlag.SECTION_Z_TOP || toolFlag == (int)MouseToolFlag.SECTION_Z_BOTTOM;

    public static bool IsSliceTool(int toolFlag)
        => toolFlag == (int)MouseToolFlag.SLICE_XAXIS || toolFlag == (int)MouseToolFlag.SLICE_YAXIS || toolFlag == (int)MouseToolFlag.SLICE_ZAXIS;

    public void UpdateTool(int toolFlag)
    {
        CustomTool tool = null;
        Controller.Impl i = this.mpImpl;
        // Example: switching from SECTION_X_LEFT to SECTION_Y_FRONT finds the same section tool
        // under both flags, so that object is reset and then initialized again. A repeated flag
        // does nothing.
        if (i != null && i.mCurrentToolFlag != toolFlag)
        {
            i.mbIsUpdating = true;
            if (i.mTools.TryGetValue(i.mCurrentToolFlag, out tool))
            {
                this.mpImpl.mCurrentToolFlag = toolFlag;
                if (tool != null) tool.Reset();
            }
            else
            {
                this.mpImpl.mCurrentToolFlag = toolFlag;
            }

            // A flag with no registered tool leaves mCurrentToolFlag changed but initializes
            // nothing.
            if (this.mpImpl.mTools.TryGetValue(toolFlag, out tool) && tool != null)
                tool.Initialize();
            this.mpImpl.mbIsUpdating = false;
        }
    }

    private class Impl
    {
        public CustomTool mpCurrentTool;
        public int mCurrentToolFlag;
        public bool mbIsUpdating;
        public static Controller spController;
        public readonly Dictionary<int, CustomTool> mTools = new Dictionary<int, CustomTool>();

        static Impl()
        {
            spController = new Controller();
        }

        public Impl()
        {
            this.mpCurrentTool = null;
            this.mCurrentToolFlag = 0;
            this.mbIsUpdating = false;
        }

        public bool AddTool(CustomTool pTool)
        {
            if (pTool == null)
            {
                return false;
            }

            int toolFlag = pTool.ToolFlag;
            if (this.mTools.ContainsKey(toolFlag))
            {
                return false;
            }

            // Any flag of a family claims all of that family's flags, so a second tool from the
            // same family is later rejected by the ContainsKey check.
            if (Controller.IsSectionTool(toolFlag))
            {
                this.mTools.Add((int)MouseToolFlag.SECTION_X_LEFT, pTool);
                this.mTools.Add((int)MouseToolFlag.SECTION_X_RIGH, pTool);
                this.mTools.Add((int)MouseToolFlag.SECTION_Y_FRONT, pTool);
                this.mTools.Add((int)MouseToolFlag.SECTION_Y_BACK, pTool);
                this.mTools.Add((int)MouseToolFlag.SECTION_Z_TOP, pTool);
                this.mTools.Add((int)MouseToolFlag.SECTION_Z_BOTTOM, pTool);
            }
            else if (Controller.IsSliceTool(toolFlag))
            {
                this.mTools.Add((int)MouseToolFlag.SLICE_XAXIS, pTool);
                this.mTools.Add((int)MouseToolFlag.SLICE_YAXIS, pTool);
                this.mTools.Add((int)MouseToolFlag.SLICE_ZAXIS, pTool);
            }
            else if (Controller.IsHideInOutTool(toolFlag))
            {
                this.mTools.Add((int)MouseToolFlag.HIDE_INSIDE, pTool);
                this.mTools.Add((int)MouseToolFlag.HIDE_OUTSIDE, pTool);
            }
            else
            {
                this.mTools.Add(toolFlag, pTool);
            }

            return true;
        }
    }
}

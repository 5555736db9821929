// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// The enumerations the project names, and the zh-CN names of the built-in categories.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        /// <summary>
        /// The members after ELEM_TYPE_PARAM carry no explicit values, so here they take
        /// consecutive numbers counting up from it. In Revit, each built-in parameter has its own
        /// fixed id, so integers cast to or from these members do not match Revit's.
        /// </summary>
        ELEM_TYPE_PARAM = -1002051,
        LEVEL_IS_STRUCTURAL,
        LEVEL_IS_BUILDING_STORY,
        LEVEL_ELEV,
        MATERIAL_COLOR,
        MATERIAL_TRANSPARENCY,
        MATERIAL_ID_PARAM,
        GRID_BUBBLE_END_0,
        GRID_BUBBLE_END_1,
        FAMILY_LEVEL_PARAM,
        LEVEL_PARAM,
        INSTANCE_SILL_HEIGHT_PARAM,
        INSTANCE_HEAD_HEIGHT_PARAM,
        FAMILY_BASE_LEVEL_PARAM,
        FAMILY_TOP_LEVEL_PARAM,
        FAMILY_BASE_LEVEL_OFFSET_PARAM,
        FAMILY_TOP_LEVEL_OFFSET_PARAM,
        SLANTED_COLUMN_TYPE_PARAM,
        STRUCTURAL_BEND_DIR_ANGLE,
        INSTANCE_REFERENCE_LEVEL_PARAM,
        STRUCTURAL_BEAM_END0_ELEVATION,
        STRUCTURAL_BEAM_END1_ELEVATION,
        Y_OFFSET_VALUE,
        Y_JUSTIFICATION,
        YZ_JUSTIFICATION,
        Z_OFFSET_VALUE,
        Z_JUSTIFICATION,
        START_EXTENSION,
        END_EXTENSION,
        START_JOIN_CUTBACK,
        END_JOIN_CUTBACK,
        STRUCTURAL_ELEVATION_AT_TOP,
        STRUCTURAL_ELEVATION_AT_BOTTOM,
        STRUCTURAL_ATTACHMENT_START_LEVEL_REFERENCE,
        STRUCTURAL_ATTACHMENT_END_LEVEL_REFERENCE,
        STRUCTURAL_ATTACHMENT_START_VALUE_ELEVATION,
        STRUCTURAL_ATTACHMENT_END_VALUE_ELEVATION,
        START_Y_JUSTIFICATION,
        END_Y_JUSTIFICATION,
        START_Y_OFFSET_VALUE,
        END_Y_OFFSET_VALUE,
        START_Z_JUSTIFICATION,
        END_Z_JUSTIFICATION,
        START_Z_OFFSET_VALUE,
        END_Z_OFFSET_VALUE,
        FLOOR_HEIGHTABOVELEVEL_PARAM,
        FLOOR_PARAM_IS_STRUCTURAL,
        ROOF_SLOPE,
        WALL_USER_HEIGHT_PARAM,
        WALL_BASE_OFFSET,
        WALL_TOP_OFFSET,
        WALL_BASE_CONSTRAINT,
        WALL_HEIGHT_TYPE,
        WALL_ATTR_WIDTH_PARAM,
        STAIRS_BASE_LEVEL_PARAM,
        STAIRS_TOP_LEVEL_PARAM,
        STAIRS_BASE_OFFSET,
        STAIRS_TOP_OFFSET,
        LOAD_CASE_ID,
        LOAD_AREA_FORCE_FZ1,
        LOAD_USE_LOCAL_COORDINATE_SYSTEM,
        LOAD_LINEAR_FORCE_FX1,
        LOAD_LINEAR_FORCE_FY1,
        LOAD_LINEAR_FORCE_FZ1,
        LOAD_LINEAR_FORCE_FX2,
        LOAD_LINEAR_FORCE_FY2,
        LOAD_LINEAR_FORCE_FZ2,
        LOAD_LINEAR_MOMENT_MX1,
        LOAD_LINEAR_MOMENT_MY1,
        LOAD_LINEAR_MOMENT_MZ1,
        LOAD_LINEAR_MOMENT_MX2,
        LOAD_LINEAR_MOMENT_MY2,
        LOAD_LINEAR_MOMENT_MZ2,
        LOAD_FORCE_FX,
        LOAD_FORCE_FY,
        LOAD_FORCE_FZ,
        LOAD_MOMENT_MX,
        LOAD_MOMENT_MY,
        LOAD_MOMENT_MZ,
        LINE_COLOR,
        TEXT_FONT,
        TEXT_SIZE,
        TEXT_WIDTH_SCALE,
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_GenericModel = -2000151,
        OST_Walls = -2000011,
        OST_Floors = -2000032,
        OST_Doors = -2000023,
        OST_Windows = -2000014,
        OST_Stairs = -2000120,
        OST_StairsRuns = -2000123,
        OST_StairsLandings = -2000124,
        OST_Levels = -2000240,
        OST_Grids = -2000220,
        OST_Views = -2000279,
        OST_Materials = -2000700,
        OST_Lines = -2000051,
        OST_TextNotes = -2000300,
        OST_Dimensions = -2000260,
        OST_DetailComponents = -2002000,
        OST_StructuralColumns = -2001330,
        OST_StructuralFraming = -2001320,
        OST_SWallRectOpening = -2000999,
        OST_FloorOpening = -2000898,
        OST_LoadCases = -2001293,
        OST_AreaLoads = -2001354,
        OST_LineLoads = -2001353,
        OST_PointLoads = -2001352,
    }

    static class BuiltInCategoryNames
    {
        /// <summary>
        /// Category names are fixed to these Chinese names in this stub, while Revit's category
        /// names follow the language Revit runs in.
        /// </summary>
        static readonly Dictionary<BuiltInCategory, string> Names = new Dictionary<BuiltInCategory, string>
        {
            { BuiltInCategory.INVALID, "" },
            { BuiltInCategory.OST_GenericModel, "常规模型" },
            { BuiltInCategory.OST_Walls, "墙" },
            { BuiltInCategory.OST_Floors, "楼板" },
            { BuiltInCategory.OST_Doors, "门" },
            { BuiltInCategory.OST_Windows, "窗" },
            { BuiltInCategory.OST_Stairs, "楼梯" },
            { BuiltInCategory.OST_StairsRuns, "梯段" },
            { BuiltInCategory.OST_StairsLandings, "平台" },
            { BuiltInCategory.OST_Levels, "标高" },
            { BuiltInCategory.OST_Grids, "轴网" },
            { BuiltInCategory.OST_Views, "视图" },
            { BuiltInCategory.OST_Materials, "材质" },
            { BuiltInCategory.OST_Lines, "线" },
            { BuiltInCategory.OST_TextNotes, "文字注释" },
            { BuiltInCategory.OST_Dimensions, "尺寸标注" },
            { BuiltInCategory.OST_DetailComponents, "详图项目" },
            { BuiltInCategory.OST_StructuralColumns, "结构柱" },
            { BuiltInCategory.OST_StructuralFraming, "结构框架" },
            { BuiltInCategory.OST_SWallRectOpening, "矩形直墙洞口" },
            { BuiltInCategory.OST_FloorOpening, "楼板洞口" },
            { BuiltInCategory.OST_LoadCases, "荷载工况" },
            { BuiltInCategory.OST_AreaLoads, "面荷载" },
            { BuiltInCategory.OST_LineLoads, "线荷载" },
            { BuiltInCategory.OST_PointLoads, "点荷载" },
        };

        internal static string Of(BuiltInCategory bic)
        {
            return Names[bic];
        }

        // 模型类别与线类别可加子类别、可绑定参数
        internal static bool IsModelOrLines(ElementId id)
        {
            switch ((BuiltInCategory)id.IntegerValue)
            {
                case BuiltInCategory.OST_GenericModel:
                case BuiltInCategory.OST_Walls:
                case BuiltInCategory.OST_Floors:
                case BuiltInCategory.OST_Doors:
                case BuiltInCategory.OST_Windows:
                case BuiltInCategory.OST_Stairs:
                case BuiltInCategory.OST_StructuralColumns:
                case BuiltInCategory.OST_StructuralFraming:
                case BuiltInCategory.OST_Lines:
                case BuiltInCategory.OST_LoadCases:
                case BuiltInCategory.OST_DetailComponents:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Only Projection is defined here; Revit's enumeration also has Cut.
    /// </summary>
    public enum GraphicsStyleType
    {
        Projection
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_GEOMETRY = -5000105,
    }

    public enum ParameterType
    {
        Invalid,
        Text,
        Integer,
        Length,
        Angle,
        Material,
        YesNo,
    }

    public enum WallKind
    {
        Basic,
        Curtain,
    }

    public enum MaterialFunctionAssignment
    {
        Structure,
        Finish1,
        Finish2,
    }

    public enum ViewFamily
    {
        Invalid,
        FloorPlan,
        StructuralPlan,
        ThreeDimensional,
        Elevation,
    }

    /// <summary>
    /// Only Fine is defined here, with value 0; Revit's enumeration also holds Undefined, Coarse
    /// and Medium ahead of Fine.
    /// </summary>
    public enum ViewDetailLevel
    {
        Fine,
    }

    public enum ProfilePlaneLocation
    {
        Middle,
    }

    public enum UnitSystem
    {
        Metric,
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural,
        Beam,
        Brace,
        Column,
    }

    public enum LoadCaseCategory
    {
        Dead,
        Live,
    }
}

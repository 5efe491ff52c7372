// Topology rule codes: the keys of MyConstants.TopolgiesLayers (one error layer per rule).
namespace SkaiTopas
{
    /// <summary>
    /// The 24 topology rules, numbered 0 to 23 in the order of MyConstants.TopolgiesLayers, so that
    /// (TopologyRules)(byte)i is the rule of layer i. The plug-in's files name the same rule in
    /// several ways (the settings checks in Rule.cs, the markers in MyExtensions); those names are
    /// aliases of the same value, so comparisons and dictionary look-ups agree whichever is used.
    /// </summary>
    public enum TopologyRules : byte
    {
        // 1. taškas privalo būti ant linijos
        PointMustLaieOnALine = 0,
        Point_must_be_on_polyline = PointMustLaieOnALine,
        PointMustHaveMatchingGeometry = PointMustLaieOnALine,

        // 2. linijos negali persidengti
        LinesMustntOverlay = 1,
        Polylines_must_no_overlap = LinesMustntOverlay,
        PolylinesMustNoOverlap = LinesMustntOverlay,

        // 3. linijos negali susikirsti
        LinesMustntIntersect = 2,
        Polylines_must_no_intersect = LinesMustntIntersect,
        PolylinesMustNoIntersect = LinesMustntIntersect,

        // 4. linija negali turėti laisvų galų
        UnconnectedLineNodes = 3,
        Polylines_cannot_have_free_ends = UnconnectedLineNodes,
        PolylinesCannotHaveFreeEnds = UnconnectedLineNodes,

        // 5. plotas privalo būti apribotas riba
        PolygonMustBeLimitedByLine = 4,
        Hatches_must_have_boundary_lines = PolygonMustBeLimitedByLine,
        HatchesMustHaveBoundaryPolylines = PolygonMustBeLimitedByLine,

        // 6. plotas privalo būti vienanaris
        MultiPolygon = 5,
        Hatches_must_be_single_loop = MultiPolygon,
        HathesMustBeSingleLoop = MultiPolygon,

        // 7. plotas negali kirsti savęs
        PolygonMustntIntersectItself = 6,
        Hatches_must_be_geometrically_correct = PolygonMustntIntersectItself,
        HathesMustBeGeometricallyCorrect = PolygonMustntIntersectItself,

        // 8. plotai negali persidengti
        PolygonMustntOverlay = 7,
        Hatches_must_no_overlap = PolygonMustntOverlay,
        HathesMustNoOverlap = PolygonMustntOverlay,
        HatchesMustNoOverlap = PolygonMustntOverlay,

        // 9. objektai turi sietis
        AllObjectsAreConnected = 8,

        // 10. darbo teritorija neužpildyta plotu
        AreaOfWorkIsNotCoveredByPolygon = 9,
        Working_area_not_filled = AreaOfWorkIsNotCoveredByPolygon,
        WorkingAreaNotFilled = AreaOfWorkIsNotCoveredByPolygon,
        WorkingAreaMustBeFilled = AreaOfWorkIsNotCoveredByPolygon,

        // 11. linija negali kirsti savęs
        LineMustntIntersectItself = 10,
        Polyline_cannot_self_intersect = LineMustntIntersectItself,
        PolylineCannotSelfIntersect = LineMustntIntersectItself,

        // 12. linija turi riboti plotą
        LineMustBorderArea = 11,
        Polylines_must_be_hatch_boundary = LineMustBorderArea,
        PolylinesMustBeHatchBoundary = LineMustBorderArea,

        // 13. taškas turi būti vienas
        PointMustBeSingle = 12,
        Point_must_be_single = PointMustBeSingle,

        // 14. apsauginiame vamzdyje turi būti objektas
        PointMustLaieOnCasing = 13,
        Polylines_must_overlap = PointMustLaieOnCasing,
        PolylinesMustOverlap = PointMustLaieOnCasing,

        // 15. taškas privalo būti ant kito taško
        PointMustLaieOnAnotherPoint = 14,
        Point_must_be_on_point = PointMustLaieOnAnotherPoint,
        PointMustBeOnPoint = PointMustLaieOnAnotherPoint,

        // 16. taškas privalo būti darbo teritorijoje
        PointMustLaieInsideArea = 15,
        Point_must_be_in_working_space = PointMustLaieInsideArea,
        PointMustBeInWorkingSpace = PointMustLaieInsideArea,

        // 17. linija privalo būti darbo teritorijoje
        LineMustLaieInsideArea = 16,
        Polyline_must_be_in_working_space = LineMustLaieInsideArea,
        PolylineMustBeInWorkingSpace = LineMustLaieInsideArea,

        // 18. plotas privalo būti darbo teritorijoje
        PolygonMustLaieInsideArea = 17,
        Hatches_must_be_in_working_space = PolygonMustLaieInsideArea,
        HatchesMustBeInWorkingSpace = PolygonMustLaieInsideArea,
        HatchMustBeInWorkingSpace = PolygonMustLaieInsideArea,

        // 19. darbo teritorija privalo būti vienanarė
        AreaOfWorkMustBeSingle = 18,
        Hatches_are_holes = AreaOfWorkMustBeSingle,
        WorkingSpaceMustBeSingleLoop = AreaOfWorkMustBeSingle,

        // 20. linijos turi būti sujungtos
        LinesMustbeConnected = 19,
        Polylines_must_be_joined = LinesMustbeConnected,
        PolylinesMustBeJoined = LinesMustbeConnected,

        // 21. linija turi būti suskaidyta ties tašku
        LineMustBeSplitByPoint = 20,
        Polyline_must_break_at_point = LineMustBeSplitByPoint,
        PolylineMustBreakAtIntersection = LineMustBeSplitByPoint,

        // 22. taškas turi būti plote
        PointMustLaieInsidePolygon = 21,
        Point_must_be_on_hatch = PointMustLaieInsidePolygon,
        PointMustBeOnHatch = PointMustLaieInsidePolygon,

        // 23. linija turi dalinti to paties kodo plotą
        LineMustntIntersectPolygon = 22,
        Polyline_must_split_same_layer_hatch = LineMustntIntersectPolygon,
        PolylineMustSplitSameLayerHatch = LineMustntIntersectPolygon,

        // 24. taškas negali būti ant linijos
        LineMustntLaieOnAnotherLine = 23,
        Point_cannot_be_on_polyline = LineMustntLaieOnAnotherLine,
        PointCannotBeOnPolyline = LineMustntLaieOnAnotherLine,
    }
}

/*
 * Static topology and geometry queries over MeshData. A triangle's corners sit at slots 3k..3k+2
 * of Triangles, and each VertexData lists the slots it occupies in its indices. Neighbour lookups
 * feed breadth-first flood fills over faces and vertices that grow a region while a
 * caller-supplied condition holds. These lookups are AddVertexNeighboursTo, the edges array
 * indexed by slot and the edge-mirror tables. On top of these sit sphere searches and ring-by-ring
 * influence weights spreading out from vertex groups. The file also traces lines through vertex
 * sets, extracts sub-meshes by vertices or faces, and measures a group's ranges against a parabola
 * in the XZ plane.
 */
using UnityEngine;

using System.Linq;
using System.Collections.Generic;

public static class MeshTools{

    /// <summary>
    /// Decides whether a flood fill may cross from face to its neighbour over throughEdge; it is
    /// only asked about edges whose index2 is non-negative.
    /// </summary>
    public delegate bool FaceExpandCondition( FaceData face, EdgeData throughEdge );
    /// <summary>
    /// Decides whether a flood fill may step from vertex to neighbour, a vertex that shares a
    /// triangle with it.
    /// </summary>
    public delegate bool VertexExpandCondition(VertexData vertex, VertexData neighbour);
    
    /// <summary>
    /// Returns every face reachable from startFace by crossing only edges the condition accepts;
    /// startFace itself is always included.
    /// </summary>
    public static HashSet<FaceData> ExpandFace( FaceData startFace, FaceExpandCondition condition) {
        HashSet<FaceData> bufferSet = new HashSet<FaceData>();//guarda los vertex que se agregaran en la siguiente iteracion
        bufferSet.Add(startFace);
        
        return InternalExpandFaces(startFace.meshData, bufferSet, condition);
    }

    /// <summary>
    /// Takes meshData from the first start face, so all start faces are expected to belong to the
    /// same mesh; startFaces is enumerated twice, once to peek and once to copy. An empty sequence
    /// returns an empty set without calling the condition.
    /// </summary>
    public static HashSet<FaceData> ExpandFaces(IEnumerable<FaceData> startFaces, FaceExpandCondition condition) {
        System.Collections.Generic.IEnumerator<FaceData> enumerator = startFaces.GetEnumerator();

        if (enumerator.MoveNext()) {
            FaceData face = enumerator.Current;
            MeshData meshData = face.meshData;
            HashSet<FaceData> bufferSet = new HashSet<FaceData>( startFaces );

            return InternalExpandFaces(meshData, bufferSet, condition);
        }
        
        return new HashSet<FaceData>();
    }
    
    /*
     1° toma los vecinos
     2° compara con la condicion
     3° se repite el ciclo
     */
    static HashSet<FaceData> InternalExpandFaces(MeshData meshData, HashSet<FaceData> toAdd, FaceExpandCondition condition) {
        
        // Breadth-first fill in rounds: each round processes the faces found by the previous one,
        // and the two sets swap roles so no new set is allocated per round. The passed toAdd
        // becomes one of these work buffers and is cleared along the way, so callers should not
        // rely on its contents afterwards. A face can be queued more than once, but the
        // expandedSet check stops it being processed twice, which ends the loop once no new faces
        // appear.
        HashSet<FaceData> expandedSet = new HashSet<FaceData>();//grupo que se retornara
        HashSet<FaceData> toSearchNeighbour = new HashSet<FaceData>();//guarda los vertex que se agregaran en la siguiente iteracion
                
        HashSet<FaceData> bufferSet;

        //Recupero los vecinos hasta terminar
        EdgeData[] edges = meshData.edges;

        // Example: round 1 processes the start set, round 2 processes the faces it queued, and the
        // emptied start set meanwhile collects the faces for round 3.
        while ( toAdd.Count > 0 ) {
            //utilizo uno como guarda temporal
            bufferSet = toSearchNeighbour;
            toSearchNeighbour = toAdd;
            toAdd = bufferSet;
            
            toAdd.Clear();
            
            //toma todos los vertex de toSearchNeighbour sin repetir
            foreach ( FaceData face in toSearchNeighbour ) {
                if ( ! expandedSet.Contains( face ) ) {
                    expandedSet.Add( face );
                    
                    // A face's three edges are stored in edges at slots 3*index, +1 and +2,
                    // matching its corner slots in Triangles; face 4 uses edges 12, 13 and 14.
                    int faceEdgeIndex = face.index*3;
                    EdgeData edge;
                    
                    //toma los vertices vecinos, comparando cada uno con la condicion para agregarlo o no, si se agrega se repite el proceso
                    edge = edges [ faceEdgeIndex ];
                    // A negative index2 marks an edge with no face on the other side, so the
                    // condition is skipped there and GetNeighbour is never called for it.
                    if ( edge.index2 >= 0 && condition( face, edge ) ) {
                        toAdd.Add( face.GetNeighbour( edge ) );
                    }
                    
                    edge = edges [ faceEdgeIndex + 1 ];
                    if ( edge.index2 >= 0 && condition( face, edge ) ) {
                        toAdd.Add( face.GetNeighbour( edge ) );
                    }
                    
                    edge = edges [ faceEdgeIndex + 2 ];
                    if ( edge.index2 >= 0 && condition( face, edge ) ) {
                        toAdd.Add( face.GetNeighbour( edge ) );
                    }
                }
            }
        }
        
        return expandedSet;
    }

    /// <summary>
    /// Returns all vertices reachable from vertex through shared triangles while the condition
    /// accepts each step; the start vertex is included without being tested.
    /// </summary>
    public static VertexDataSet ExpandVertex(MeshData meshData, VertexData vertex, VertexExpandCondition condition) {
        VertexDataSet startVertexSet = new VertexDataSet();
        
        startVertexSet.Add(vertex);

        return InternalExpandVertices(meshData, startVertexSet, condition);
    }

    /// <summary>
    /// Every given start vertex is included in the result, whether or not it would satisfy the
    /// condition.
    /// </summary>
    public static VertexDataSet ExpandVertices(MeshData meshData, IEnumerable<VertexData> vertices, VertexExpandCondition condition) {
        VertexDataSet startVertexSet = new VertexDataSet( vertices );
        return InternalExpandVertices(meshData, startVertexSet, condition);
    }

    /*
     1° toma los vecinos
     2° compara con la condicion
     3° se repite el ciclo
     */
    static VertexDataSet InternalExpandVertices(MeshData meshData, VertexDataSet toAdd, VertexExpandCondition condition) {
        
        // Vertex counterpart of InternalExpandFaces: rounds of breadth-first expansion with two
        // swapped buffers, where neighbours are the other corners of every triangle containing the
        // vertex. The condition receives the vertex being expanded and the candidate, so it can
        // judge the step rather than only the target. The passed toAdd is reused as a buffer and
        // cleared during the run.
        VertexData[] vertexSet = meshData.vertexSet;
        int[] triangles = meshData.Triangles;
        
        VertexDataSet expandedSet = new VertexDataSet();//grupo que se retornara
        VertexDataSet toSearchNeighbour = new VertexDataSet();//guarda los vertex que se agregaran en la siguiente iteracion
        
        VertexDataSet bufferSet;

        //Recupero los vecinos hasta terminar
        while (toAdd.Count > 0) {
            //utilizo toAdd como guarda temporal
            bufferSet = toSearchNeighbour;
            toSearchNeighbour = toAdd;
            toAdd = bufferSet;
            
            //limpio
            toAdd.Clear();
            
            //toma todos los vertex de toSearchNeighbour sin repetir
            foreach (VertexData vertex in toSearchNeighbour) {
                // Vertices reached twice in one round or again in a later round are skipped here,
                // which is what lets the loop end on a finite mesh.
                if (!expandedSet.Contains(vertex)) {
                    expandedSet.Add(vertex);
                    VertexData vertex2 = vertex;
                    
                    //toma los vertices vecinos, comparando cada uno con la condicion para agregarlo o no, si se agrega se repite el proceso
                    AddVertexNeighboursTo(toAdd, vertex, vertexSet, triangles, (VertexData neighbour) => {
                        return condition( vertex2, neighbour );
                    });
                }
            }
        }
        
        return expandedSet;
    }

    #region SPECIFIC_SEARCHS

    /// <summary>
    /// Collects vertices inside the sphere that connect to face startFaceIndex through a chain of
    /// vertices also inside it. Squared distances avoid square roots: radius 2 gives sqrRadius 4,
    /// so a vertex offset (1, 1, 1) from center, squared length 3, counts. Vertices inside the
    /// sphere but reachable only through outside vertices are left out. If no corner of the start
    /// face lies inside, the empty set is returned without expanding.
    /// </summary>
    public static VertexDataSet GetConnectedVerticesInSphere(this MeshData meshData, int startFaceIndex, Vector3 center, float radius) {
        VertexDataSet connectedVertices = new VertexDataSet();
        VertexData[] vertexSet = meshData.vertexSet;
        int[] triangles = meshData.Triangles;
        Vector3[] positions = meshData.Vertices;
        
        float sqrRadius = radius * radius;

        int faceStart = startFaceIndex * 3;
        // Tests the three corners of the start face, slots 3k+2 down to 3k.
        for (int i = 2; i >= 0; --i) {
            VertexData vertex = vertexSet[triangles[faceStart + i]];
            if ((positions[vertex.id] - center).sqrMagnitude <= sqrRadius) {
                connectedVertices.Add(vertex);
            }
        }
                
        if (connectedVertices.Count > 0) {
            return InternalExpandVertices(meshData, connectedVertices, (from, to) => {
                return (positions[to.id] - center).sqrMagnitude <= sqrRadius;
            } );
        }
        
        return connectedVertices;
    }
    
    /// <summary>
    /// Spreads weights outward from each vertex group, ring by ring across shared triangles: the
    /// first ring gets 1 - weightStep, the next 1 - 2*weightStep, and so on while positive. With
    /// weightStep 0.25 the rings get 0.75, 0.5 and 0.25. Group members and vertices failing
    /// includeCondition are never weighted or crossed. The map holds only vertices some group
    /// reached, each with one weight per group, 0 where a group did not reach it. weightStep must
    /// be positive for the loop to end; a step of 1 or more gives an empty map.
    /// </summary>
    public static VertexDataMap<float[]> CalculateWeightsMap(MeshData meshData, List<VertexDataSet> groups, System.Predicate<VertexData> includeCondition, float weightStep, bool normalize) {
        int numGroups = groups.Count;
        
        // A null includeCondition admits every vertex.
        if(includeCondition == null) {
            includeCondition = (VertexData v) => { return true; };
        }
        
        //Marco los vertices asignados a grupos para que no puedan ser afectados en la busqueda
        VertexDataSet allGroupsArea = new VertexDataSet();
        
        // Each influence area starts as a copy of its group, so the caller's groups are not
        // modified as the area grows.
        List<VertexDataSet> influenceArea = new List<VertexDataSet>( numGroups );
        
        for (int i = 0; i < numGroups; ++i) {
            VertexDataSet group = groups[i];
            //guardo los grupos iniciales por separado
            influenceArea.Add( new VertexDataSet( group ) );
            //guardo la union de todos los grupos
            allGroupsArea.UnionWith( group );
        }

        // True for vertices to drop from the first ring: members of any group, or vertices the
        // caller excludes.
        System.Predicate<VertexData> vertexWeightCondition = ( VertexData v) => {
            return allGroupsArea.Contains( v ) || !includeCondition( v );
        };

        VertexDataSet[] currentNeighbourVertices = new VertexDataSet[ numGroups ];
        VertexDataSet[] nextNeighbourVertices = new VertexDataSet[ numGroups ];
        
        //busco los vertices vecinos de cada grupo inicial
        for (int i = 0; i < numGroups; ++i) {
            // The first ring of each group is its neighbours outside the group itself; members of
            // other groups and excluded vertices are removed right after.
            currentNeighbourVertices[ i ] = GetNeighbourVertices( meshData, groups[ i ] );
            nextNeighbourVertices[ i ] = new VertexDataSet();
            
            //remuevo de la busqueda los vertices que estan en los grupos de base y no se no pueden incluir
            //esto asegura no tener que verificar eso en el loop mas interno y realiza la comprobacion en memoria caché
            currentNeighbourVertices[ i ].RemoveWhere( vertexWeightCondition );
        }

        
        VertexData[] vertexSet = meshData.vertexSet;
        int[] triangles = meshData.Triangles;
        
        VertexDataMap<float[]> votes = new VertexDataMap<float[]>();
        
        // Each pass advances every group by one ring at the same weight, so groups grow side by
        // side and a vertex between two groups can collect votes from both.
        for (float weight = 1 - weightStep; weight > 0; weight -= weightStep) {

            //Cada iteracion es lo que abarca un grupo
            for (int g = 0; g < numGroups; ++g) {
                //toma el conjunto que cubre el area del grupo
                VertexDataSet groupArea = influenceArea[ g ];

                //toma los vertices vecinos a los vertices del grupo, legibilidad
                VertexDataSet neighbours = currentNeighbourVertices[ g ];

                //toma el set donde se pondra lo que encuentre en esta iteracion
                VertexDataSet nextNeighbours = nextNeighbourVertices[ g ];

                //limpio el set de vertices siguientes
                nextNeighbours.Clear();

                //verifico los vertices vecinos
                foreach (VertexData neighbour in currentNeighbourVertices[ g ]) {

                    //si el vertice no fue asignado a ningun grupo, se agrega a la votacion y se busca su vecino
                    if ( ! groupArea.Contains( neighbour ) && ! allGroupsArea.Contains( neighbour ) && includeCondition( neighbour ) ) {

                        // A vertex gets a group's vote only the first time that group reaches it,
                        // because it then joins groupArea and later, lower rings of the same group
                        // skip it.
                        float[] vertexVotes;
                        
                        //agrego el vertice si es el primer vertice que encuentro
                        if ( ! votes.TryGetValue( neighbour, out vertexVotes ) ) {
                            // The vote array is created on first contact by any group, with one
                            // zeroed slot per group.
                            vertexVotes = new float[numGroups];
                            for (int j = 0; j < numGroups; ++j ) { vertexVotes[ j ] = 0; }//zeroing
                            votes.Add( neighbour, vertexVotes );
                        }

                        //actualizo los votos del vertice en el arreglo correspondiente al grupo
                        vertexVotes[ g ] = weight;
                        
                        //lo agrego al area del grupo
                        groupArea.Add( neighbour );

                        //tomo los vecinos del vertice y los guardo en el conjunto de vertices a buscar en la siguiente iteracion
                        AddVertexNeighboursTo( nextNeighbours, neighbour, vertexSet, triangles, (VertexData v) => {
                            // Only vertices not yet in this group's area, in no group, and allowed
                            // by includeCondition are queued for the next ring.
                            return ! groupArea.Contains( v ) && ! allGroupsArea.Contains(v) && includeCondition( v );
                        });
                    }
                }
            }

            // Swaps the ring buffers: the sets filled this pass become the frontier, and the old
            // frontier sets are reused and cleared as each group starts its next pass.
            VertexDataSet[] bufferNeighbourVertices = currentNeighbourVertices;
            currentNeighbourVertices = nextNeighbourVertices;
            nextNeighbourVertices = bufferNeighbourVertices;
        }

        // Only vertices whose votes sum to more than 1 are rescaled to sum exactly to 1: votes
        // 0.75 and 0.5 total 1.25, scale 0.8, giving 0.6 and 0.4. Sums of 1 or less are kept as
        // they are.
        if( normalize ) {
            foreach (float[] votesArr in votes.Values) {
                //normalizo los peso que han votado varios grupos
                float totalVoting = 0;
                foreach (float groupVote in votesArr) {
                    totalVoting += groupVote;
                }

                //si el peso total supera a 1, lo llevo a 1
                if( totalVoting > 1 ) {
                    
                    //calculo la escala
                    float scale = 1.0f / totalVoting;
                    
                    //aplico la escala
                    for (int i = 0; i < numGroups; ++i) {
                        votesArr[ i ] *= scale;
                    }
                }
            }
        }
        
        //retorno los votos, solo los vertices que han votado
        return votes;
    }

    /// <summary>
    /// Turns the normalized weight map into one map per group, in the order of groups. Each map
    /// holds createResult(vertex, weight) for every vertex that group reached with a positive
    /// weight. Group members themselves never appear, since the weight map never contains them. A
    /// vertex reached by several groups appears in each of their maps.
    /// </summary>
    public static List<VertexDataMap<OUT>> CalculateInfluence<OUT>(MeshData meshData, List<VertexDataSet> groups, System.Predicate<VertexData> includeCondition, float weightStep, System.Func<VertexData, float, OUT> createResult) {
        int numGroups = groups.Count;
        VertexDataMap<float[]> weightsMap = CalculateWeightsMap(meshData, groups, includeCondition, weightStep, true);

        List<VertexDataMap<OUT>> influences = new List<VertexDataMap<OUT>>( numGroups );
        for (int i = 0; i < numGroups; ++i) {
            influences.Add( new VertexDataMap<OUT>( groups[ i ].Count ) );//el conteo puede no ser exacto, pero es una buena aproximacion
        }

        
        //recorro la lista de votos por vertice
        foreach (KeyValuePair<VertexData, float[]> votingEntry in weightsMap) {

            VertexData vertex = votingEntry.Key;
            float[] vertexWeights = votingEntry.Value;

            //El vertice tendra un valor del al menos uno de los grupos
            for (int i = 0; i < numGroups; ++i) {
                float vertexWeight = vertexWeights[ i ];
                if ( vertexWeight > 0 ) {
                    influences[ i ].Add( vertex, createResult( vertex, vertexWeight ) );
                }
            }
        }

        return influences;
    }

    /// <summary>
    /// Splits a vertex set into polylines. Each member's neighbours are limited to the set, and
    /// members with exactly one such neighbour are line ends. From each unvisited end the walk
    /// follows vertices with exactly two in-set neighbours. It stops at the first vertex with
    /// another count or already visited, which closes the line. A stopping vertex with fewer than
    /// two neighbours is marked visited so its line is not walked again backwards; a branch vertex
    /// is not, so it can end several lines. Parts of the set with no end vertex produce no line.
    /// </summary>
    public static List<List<VertexData>> GetLines(MeshData meshData, VertexDataSet vertices) {
        VertexData[] vertexSet = meshData.vertexSet;
        int[] triangles = meshData.Triangles;

        VertexDataMap<VertexDataSet> visitedNeighboursByVertex = new VertexDataMap<VertexDataSet>();
        List<VertexData> endPointsFound = new List<VertexData>();
        System.Predicate<VertexData> verticesContainsFn = ( VertexData v) => { return vertices.Contains( v ); };
        foreach (VertexData vertex in vertices) {
            VertexDataSet neighbours = new VertexDataSet();
            
            AddVertexNeighboursTo( neighbours, vertex, vertexSet, triangles, verticesContainsFn );
            
            // Exactly one in-set neighbour marks a line end; an isolated member, with none, is
            // neither walked nor returned.
            if ( neighbours.Count == 1) {
                endPointsFound.Add( vertex );
            }

            visitedNeighboursByVertex.Add( vertex, neighbours );
        }

        
        List<List<VertexData>> lines = new List<List<VertexData>>();
        VertexDataSet visited = new VertexDataSet();
        foreach (VertexData endPoint in endPointsFound) {//a partir de los vertices extremos, recorrer cada linea
            if(visited.Contains( endPoint )){continue;}
                visited.Add( endPoint );
                
                List<VertexData> line = new List<VertexData>();
                line.Add( endPoint );
                VertexData current = endPoint;
                
                // An end has a single in-set neighbour, so the first element of its set is the
                // only one.
                VertexData neighbour = CollectionUtils.First( visitedNeighboursByVertex[ endPoint ] );//get the neighbour
                VertexDataSet neighbours = visitedNeighboursByVertex[ neighbour ];
                while ( (neighbours.Count == 2) && ( ! visited.Contains( neighbour ) ) ) {
                    line.Add( neighbour );
                    visited.Add( neighbour );

                    // Of the two neighbours, steps to the one that is not the vertex just left,
                    // moving current and neighbour forward together.
                    foreach (VertexData v in neighbours) {
                        if( v != current ){
                            current = neighbour;
                            neighbour = v;
                            break;
                        }
                    }

                    neighbours = visitedNeighboursByVertex[ neighbour ];
                }
                // The vertex where the walk stopped ends the line, whichever condition stopped it.
                line.Add( neighbour );

                if( neighbours.Count < 2 ) {
                    visited.Add( neighbour );
                }
                
                line.TrimExcess();
                lines.Add( line );
            }

        lines.TrimExcess();
        return lines;
    }

    /// <summary>
    /// Builds a sub-mesh from the listed vertex indices, in first-listed order with repeats
    /// ignored; a triangle is kept only if all three of its corners are kept. Example: keeping 5
    /// then 2 maps 5 to 0 and 2 to 1, and a triangle (2, 5, 9) is dropped because 9 is not kept.
    /// The returned maps translate old vertex indices and old triangle numbers (slot / 3) to new
    /// ones.
    /// </summary>
    public static ExtractedMesh ExtractMeshByVertices(Vector3[] sourceVertices, int[] sourceTriangles, IEnumerable<int> verticesToKeep) {
        List<Vector3> extractedVertices = new List<Vector3>();
        IDictionary<int, int> oldToNewVertices = new Dictionary<int, int>();

        foreach (int index in verticesToKeep) {
            if( ! oldToNewVertices.ContainsKey( index ) ) {
                oldToNewVertices.Add( index, extractedVertices.Count );
                extractedVertices.Add( sourceVertices[ index ] );
            }
        }

        List<int> extractedTriangles = new List<int>();
        IDictionary<int, int> oldToNewTriangles = new Dictionary<int, int>();
        
        int newTriangleIndex = 0;
        int totalTriangles = sourceTriangles.Length / 3;

        for (int int_i = 0; int_i < totalTriangles; ++int_i) {
            int start = 3 * int_i;
            int i, j, k;
            // The && chain stops at the first missing corner, and i, j and k are used only when
            // all three lookups succeeded.
            if(oldToNewVertices.TryGetValue( sourceTriangles[ start ], out i ) && oldToNewVertices.TryGetValue( sourceTriangles[ start+1 ], out j ) && oldToNewVertices.TryGetValue( sourceTriangles[ start+2 ], out k )) {
                oldToNewTriangles.Add( int_i, newTriangleIndex );
                ++newTriangleIndex;
                extractedTriangles.Add( i );
                extractedTriangles.Add( j );
                extractedTriangles.Add( k );
            }
        }        
        
        return new ExtractedMesh( extractedVertices.ToArray(), extractedTriangles.ToArray(), oldToNewVertices, oldToNewTriangles );
    }

    /// <summary>
    /// Builds a sub-mesh from the listed triangle numbers, ignoring repeats. Vertices are added in
    /// the order kept faces first use them, so shared corners are stored once. Example: keeping
    /// face 3 as the first face reads slots 9, 10 and 11 of sourceTriangles and maps its corners to
    /// 0, 1 and 2.
    /// </summary>
    public static ExtractedMesh ExtractMeshByFaces(Vector3[] sourceVertices, int[] sourceTriangles, IEnumerable<int> facesToKeep) {
        List<Vector3> extractedVertices = new List<Vector3>();
        IDictionary<int, int> oldToNewVertices = new Dictionary<int, int>();
        int newTriangleIndex = 0;
        
        List<int> extractedTriangles = new List<int>();
        IDictionary<int, int> oldToNewTriangles = new Dictionary<int, int>();
        
        foreach (int int_i in facesToKeep) {
            if( ! oldToNewTriangles.ContainsKey( int_i )) {
                int triPos = 3 * int_i;
                int index1 = sourceTriangles[ triPos ];
                int index2 = sourceTriangles[ triPos+1 ];
                int index3 = sourceTriangles[ triPos+2 ];
                
                // Each corner either reuses the new index already assigned to its old index or is
                // appended and recorded; the same step repeats for the other two corners.
                int newIndex1;
                if(!oldToNewVertices.TryGetValue( index1, out newIndex1 )) {
                    newIndex1 = extractedVertices.Count;
                    oldToNewVertices.Add( index1, newIndex1 );
                    extractedVertices.Add( sourceVertices[ index1 ] );
                }

                int newIndex2;
                if(!oldToNewVertices.TryGetValue( index2, out newIndex2 )) {
                    newIndex2 = extractedVertices.Count;
                    oldToNewVertices.Add( index2, newIndex2 );
                    extractedVertices.Add( sourceVertices[ index2 ] );
                }
            
                int newIndex3;
                if(!oldToNewVertices.TryGetValue( index3, out newIndex3 )) {
                    newIndex3 = extractedVertices.Count;
                    oldToNewVertices.Add( index3, newIndex3 );
                    extractedVertices.Add( sourceVertices[ index3 ] );
                }

                oldToNewTriangles.Add( int_i, newTriangleIndex );
                ++newTriangleIndex;

                extractedTriangles.Add( newIndex1 );
                extractedTriangles.Add( newIndex2 );
                extractedTriangles.Add( newIndex3 );
            }
        }        
        
        return new ExtractedMesh( extractedVertices.ToArray(), extractedTriangles.ToArray(), oldToNewVertices, oldToNewTriangles );
    }
    
    #endregion SPECIFIC_SEARCHS

    #region VERTEX_QUERYS

    /// <summary>
    /// A vertex is on the mesh limit when any edge gathered by GetNeighbourEdges around it reports
    /// IsBorder.
    /// </summary>
    public static bool IsVertexOnMeshLimit(MeshData meshData, VertexData vertex) {
        HashSet<EdgeData> neighbourEdges = GetNeighbourEdges(meshData, vertex);
            
        foreach (EdgeData edge in neighbourEdges) {
            if ( edge.IsBorder ) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True as soon as one member of the group lies on the limit; an empty group gives false.
    /// </summary>
    public static bool IsGroupOnMeshLimit(MeshData meshData, VertexDataSet group) {
        foreach ( VertexData vertex in group ) {
            if(IsVertexOnMeshLimit(meshData, vertex)) {
                return true;
            }
        }

        return false;
    }



    /// <summary>
    /// vertex.indices holds the slots in triangles where the vertex occurs, and for each slot the
    /// other two corners of that triangle are added. The pairing depends on p%3: position 0 gives
    /// p+2 and p+1, position 1 gives p-1 and p+1, position 2 gives p-1 and p-2. Example: slot 7
    /// gives 6 and 8, and slot 5 gives 4 and 3. Corner values are mesh vertex indices, which index
    /// vertexSet.
    /// </summary>
    public static void AddVertexNeighboursTo(VertexDataSet neighbours, VertexData vertex, VertexData[] vertexSet, int[] triangles) {
        for (int i = vertex.indices.Count - 1; i >= 0; --i) {
            int triangleIndex = vertex.indices[i];
            int currentIndexInTriangle = triangleIndex%3;

            int indexInTriangle1 = ( currentIndexInTriangle != 0 ) ? triangleIndex-1 : triangleIndex + 2;
            int indexInTriangle2 = ( currentIndexInTriangle != 2 ) ? triangleIndex+1 : triangleIndex - 2;
            
            neighbours.Add(vertexSet[triangles[indexInTriangle1]]);
            neighbours.Add(vertexSet[triangles[indexInTriangle2]]);
        }
    }

    /// <summary>
    /// Same neighbour walk as the overload above, but each neighbour is added only when condition
    /// accepts it; the condition can run more than once for a vertex shared by several triangles.
    /// </summary>
    public static void AddVertexNeighboursTo( VertexDataSet neighbours, VertexData vertex,  VertexData[] vertexSet, int[] triangles, System.Predicate<VertexData> condition ) {
        for (int i = vertex.indices.Count - 1; i >= 0; --i) {
            int triangleIndex = vertex.indices[i];
            int currentIndexInTriangle = triangleIndex%3;

            int indexInTriangle1 = ( currentIndexInTriangle != 0 ) ? triangleIndex-1 : triangleIndex + 2;
            int indexInTriangle2 = ( currentIndexInTriangle != 2 ) ? triangleIndex+1 : triangleIndex - 2;
            
            VertexData neighbour;
            
            neighbour = vertexSet[triangles[indexInTriangle1]];
            if(condition( neighbour )) {
                neighbours.Add( neighbour );
            }
            
            neighbour = vertexSet[triangles[indexInTriangle2]];
            if(condition( neighbour )) {
                neighbours.Add( neighbour );
            }
        }
    }
    
    /// <summary>
    /// Returns every vertex that shares a triangle with vertex.
    /// </summary>
    public static VertexDataSet GetNeighbourVertices(this MeshData meshData, VertexData vertex) {
        VertexDataSet neighbours = new VertexDataSet();
        AddVertexNeighboursTo( neighbours, vertex, meshData.vertexSet, meshData.Triangles );
        return neighbours;
    }
    
    /// <summary>
    /// Neighbours of the group that are not in it: the one-vertex ring around the group.
    /// </summary>
    public static VertexDataSet GetNeighbourVertices( this MeshData meshData, VertexDataSet group ) {
        VertexDataSet neighbours = new VertexDataSet();
        VertexData[] vertexSet = meshData.vertexSet;
        int[] triangles = meshData.Triangles;

        foreach (VertexData vertex in group) {
            AddVertexNeighboursTo( neighbours, vertex, vertexSet, triangles, (VertexData neighbour) => { return ! group.Contains( neighbour ); });
        }

        return neighbours;
    }

    /// <summary>
    /// Grows group in place by that ring, so each call widens it by one step across shared
    /// triangles.
    /// </summary>
    public static void ExpandToNeighbourVertices( this MeshData meshData, VertexDataSet group ) {
        group.UnionWith(GetNeighbourVertices(meshData, group ));
    }

    /**
     * Retorna las aristas de las caras vecinas
     */
    public static HashSet<EdgeData> GetNeighbourEdges( this MeshData meshData, VertexData vertex ) {
        // Edges are stored per slot, parallel to Triangles. For each slot of the vertex, the edge
        // at that slot and the edge at the previous slot of the same triangle are taken, with slot
        // 0 wrapping to 2. Example: slot 6 gives edges 6 and 8, and slot 7 gives 7 and 6.
        HashSet<EdgeData> hashEdges = new HashSet<EdgeData>();
        
        EdgeData[] edgeArr = meshData.edges;
        List<int> verticesIndices = vertex.indices;

        for (int i = verticesIndices.Count - 1; i >= 0; --i) {
            int index = verticesIndices[ i ];
            hashEdges.Add( edgeArr[ index ] );
            
            int nextIndex = index%3 == 0 ? index + 2 : index - 1;
            hashEdges.Add( edgeArr[ nextIndex ] );
        }
        
        return hashEdges;
    }

    #endregion VERTEX_QUERYS

    #region FACE_QUERYS

    /// <summary>
    /// One face per entry of vertex.indices, in the same order; the face number is the slot divided
    /// by 3, so slot 7 gives face 2.
    /// </summary>
    public static FaceData[] GetFacesAround(this MeshData meshData, VertexData vertex) {
        FaceData[] faces = meshData.faces;
        List<int> indices = vertex.indices;
        FaceData[] facesAround = new FaceData[ indices.Count ];

        for (int i = indices.Count - 1; i >= 0; --i) {
            facesAround[ i ] = faces[ indices[ i ]/3 ];
        }

        return facesAround;
    }
    
    /// <summary>
    /// Union of the faces around every vertex; a face touching several of the vertices appears
    /// once.
    /// </summary>
    public static HashSet<FaceData> GetFacesAround(this MeshData meshData, IEnumerable<VertexData> vertices) {
        FaceData[] faces = meshData.faces;
        HashSet<FaceData> facesAround = new HashSet<FaceData>();

        foreach (VertexData vertex in vertices) {
            List<int> indices = vertex.indices;
            for (int i = indices.Count - 1; i >= 0; --i) {
                facesAround.Add( faces[ indices[ i ]/3] );
            }
        }
        
        return facesAround;
    }
    
    #endregion FACE_QUERYS

    #region CALCULATIONS

    /// <summary>
    /// For a non-empty group, finds its span along the parabola and its signed distance range from
    /// it, using the point GetClosestPoint returns for each vertex's (x, z). The span keeps the
    /// closest points with the smallest and largest x. Distances are compared squared, signed by
    /// the sign of squareFactor times the sign of the z offset. The square root is taken only for
    /// the two extremes. An empty group returns null.
    /// </summary>
    public static Pair<ParabolRange, FloatRange> GetGroupRangeOnXZParabol2( MeshData meshData, IEnumerable<VertexData> group, Parabol xzParabol, float precision ) {

        Vector3[] meshVertices = meshData.Vertices;
        System.Collections.Generic.IEnumerator<VertexData> enumerator = group.GetEnumerator();
        
        if ( enumerator.MoveNext() ) {

            float factor = Mathf.Sign( xzParabol.squareFactor );

            VertexData current = enumerator.Current;
            Vector3 currentPos = meshVertices[ current.id ];
            Vector2 currentClosest = xzParabol.GetClosestPoint( currentPos.x, currentPos.z, precision );

            Vector2 minClosest = currentClosest;
            Vector2 maxClosest = currentClosest;
            
            float dx = currentClosest.x - currentPos.x;
            float dz = currentClosest.y - currentPos.z;
            
            // Example: a positive squareFactor with dx 3 and dz -4 gives 1 * -1 * 25 = -25.
            float verticalDist = factor * Mathf.Sign( dz ) * (dx*dx + dz*dz);
            float minVertical = verticalDist;
            float maxVertical = verticalDist;
            
            while ( enumerator.MoveNext() ) {
                
                current = enumerator.Current;
                currentPos = meshVertices[ current.id ];
                currentClosest = xzParabol.GetClosestPoint( currentPos.x, currentPos.z, precision );
                
                // Minimum and maximum both start at the first point, so no value can be below the
                // minimum and above the maximum at once, and else-if loses nothing.
                if(currentClosest.x < minClosest.x) {
                    minClosest = currentClosest;
                }else if(currentClosest.x > maxClosest.x) {
                    maxClosest = currentClosest;
                }
                
                dx = currentClosest.x - currentPos.x;
                dz = currentClosest.y - currentPos.z;
                 verticalDist = factor * Mathf.Sign( dz ) * (dx*dx + dz*dz);
                
                if( verticalDist < minVertical ) {
                    minVertical = verticalDist;
                }else if( verticalDist > maxVertical ) {
                    maxVertical = verticalDist;
                }
            }

            // Signed square root turns the squared value back into a distance while keeping its
            // sign, so -25 becomes -5.
            minVertical = Mathf.Sign(minVertical)*Mathf.Sqrt(Mathf.Abs(minVertical));
            maxVertical = Mathf.Sign(maxVertical)*Mathf.Sqrt(Mathf.Abs(maxVertical));

            return new Pair<ParabolRange, FloatRange>( new ParabolRange( minClosest, maxClosest ), new FloatRange( minVertical, maxVertical ) );
        }

        return null;
    }

    /// <summary>
    /// Returns the smallest and largest y among the group's vertex positions, or null for an empty
    /// group.
    /// </summary>
    public static FloatRange GetGroupYRange(MeshData meshData, IEnumerable<VertexData> group) {
        Vector3[] meshVertices = meshData.Vertices;
        System.Collections.Generic.IEnumerator<VertexData> enumerator = group.GetEnumerator();
        
        if ( enumerator.MoveNext() ) {
            VertexData currentVertex = enumerator.Current;
            float minY = meshVertices[ currentVertex.id ].y;
            float maxY = minY;
            while ( enumerator.MoveNext() ) {

                currentVertex = enumerator.Current;
                float currentY = meshVertices[ currentVertex.id ].y;

                if(currentY < minY) {
                    minY = currentY;
                }else if(currentY > maxY) {
                    maxY = currentY;
                }
            }

            return new FloatRange(minY, maxY);
        }

        return null;
    }

    /// <summary>
    /// Combines the parabola span, the y range and the signed distance range. The group is
    /// enumerated twice and must be non-empty: for an empty group the first helper returns null and
    /// reading pair.first throws.
    /// </summary>
    public static ParabolRange3 GetGroupParabolRange3( MeshData meshData, IEnumerable<VertexData> group, Parabol xzParabol, float precision ) {
        Pair<ParabolRange, FloatRange> pair = GetGroupRangeOnXZParabol2( meshData, group, xzParabol, precision );
        FloatRange yRange = GetGroupYRange( meshData, group );
        
        return new ParabolRange3( pair.first, yRange, pair.second );
    }

    /// <summary>
    /// Array overload; hands the triangles on through ArrayListWrapper to the IList&lt;int&gt;
    /// version.
    /// </summary>
    public static int[] GetEdgeMirrorIndicesInTriangles(int[] triangles) {
        return GetEdgeMirrorIndicesInTriangles( new ArrayListWrapper<int>( triangles ) );
    }

    /// <summary>
    /// For each triangle slot, returns the slot of the matching edge in the triangle across it, or
    /// -1 when none. In a triangle (a, b, c), slot i stands for edge (b, c), i+1 for (a, c) and i+2
    /// for (a, b), the edge opposite each corner. The first triangle using an edge key stores its
    /// slot in edgeMap. The second links both slots and removes the key, so a third use starts a
    /// new unmatched pairing. Matching follows how EdgeId compares its two indices.
    /// </summary>
    public static int[] GetEdgeMirrorIndicesInTriangles(IList<int> triangles) {
        int triangleCount = triangles.Count;
        // The dictionary capacity is only a starting size: 9 slots give a capacity of 3.
        Dictionary<EdgeId, int> edgeMap = new Dictionary<EdgeId, int>(Mathf.CeilToInt(Mathf.Sqrt(triangleCount)));
        int[] edgeMirror = new int[ triangleCount ];
        
        for (int i = 0; i < triangleCount; i += 3) {
            int j = i+1;
            int k = i+2;
            int a = triangles[ i ];
            int b = triangles[ j ];
            int c = triangles[ k ];
            
            int m;
            
            EdgeId key = new EdgeId( b, c );
            if(edgeMap.TryGetValue( key, out m )){
                edgeMap.Remove( key );
                edgeMirror[ m ] = i;
                edgeMirror[ i ] = m;
            }else{
                edgeMap.Add( key, i );
                edgeMirror[ i ] = -1;
            }
            
            key = new EdgeId( a, c );
            if(edgeMap.TryGetValue( key, out m )){
                edgeMap.Remove( key );
                edgeMirror[ m ] = j;
                edgeMirror[ j ] = m;
            }else{
                edgeMap.Add( key, j );
                edgeMirror[ j ] = -1;
            }
            
            key = new EdgeId( a, b );
            if(edgeMap.TryGetValue( key, out m )){
                edgeMap.Remove( key );
                edgeMirror[ m ] = k;
                edgeMirror[ k ] = m;
            }else{
                edgeMap.Add( key, k );
                edgeMirror[ k ] = -1;
            }
        }
        
        return edgeMirror;
    }
    
    public static int[] GetEdgeMirroredVertexIndices(int[] triangles) {
        return GetEdgeMirroredVertexIndices( new ArrayListWrapper<int>( triangles ) );
    }
    
    /// <summary>
    /// Replaces each mirror slot with the vertex stored there, which is the corner of the
    /// neighbouring triangle opposite the shared edge; unmatched slots stay -1.
    /// </summary>
    public static int[] GetEdgeMirroredVertexIndices(IList<int> triangles) {
        int[] edgeMirrorIndices = GetEdgeMirrorIndicesInTriangles( triangles );
        
        for (int i = edgeMirrorIndices.Length - 1; i >= 0; --i) {
            int index = edgeMirrorIndices[ i ];
            if( index >= 0 ) {
                edgeMirrorIndices[ i ] = triangles[ index ];
            }
        }
        
        return edgeMirrorIndices;
    }

    #endregion CALCULATIONS
    
    /**
     * Sirve en el caso de unir grupos de vertices cuando quedan huecos entre ellos
     */
    public static List<VertexDataSet> GetAllNonBorderVertexGroups(MeshData meshData, VertexDataSet borderVertices ) {
        // Splits the vertices not in borderVertices into connected groups by flood-filling from
        // each ungrouped one, stepping only to non-border neighbours. Border vertices belong to no
        // group and act as walls between groups.
        List<VertexDataSet> groups = new List<VertexDataSet>();
        
        //busco todos los vectores que no estan en el borde del mesh
        
        VertexExpandCondition condition = (VertexData v, VertexData n) => {
            return !borderVertices.Contains( n );
        };

        // Counts down the non-border vertices still ungrouped; once it reaches zero the scan stops
        // early, as every remaining vertex is already grouped or on the border.
        int remainingVertices = meshData.VertexCount - borderVertices.Count;

        foreach (VertexData potential in meshData.vertexSet) {
            if (borderVertices.Contains( potential )) {
                //vertice de borde
                continue;
            }

            //ignorar si el vertice esta en un grupo
            bool discard = false;
            // Linear check through the groups found so far; expanding from an already grouped
            // vertex would only rebuild the same group.
            for( int k = groups.Count - 1; k >= 0; --k) {
                if(groups[ k ].Contains( potential )) {
                    discard = true;
                    break;
                }
            }

            if ( discard ) { continue; }

            //extendemos el grupo
            VertexDataSet group = ExpandVertex( meshData, potential, condition );
            groups.Add( group );
            
            //si se asignaron todos los vertices a grupos, break
            remainingVertices -= group.Count;
            if( remainingVertices <= 0 ) {
                break;
            }
        }
        
        groups.TrimExcess();
        return groups;
    }
}

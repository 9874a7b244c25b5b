/*
 * Parses an AC3D text model file line by line into an AC3DModel holding its materials and one
 * world object tree. load derives the texture folder and model name from the path and checks the
 * header through loadHeader. It then hands each top-level MATERIAL line to loadMaterial and each
 * OBJECT line to loadObject. loadObject reads its own property lines from the shared reader, calls
 * loadSurface for each surface and recurses for every child, so the stream position is the state
 * these methods pass along. The static scale and AC3DModel.convertLeftHanded settings are applied
 * while parsing, so they must be set before load is called.
 */
namespace com.evnero.loaders.ac3d
{
	using System;
	using Color = UnityEngine.Color;
	using CultureInfo = System.Globalization.CultureInfo;
	using StreamReader = System.IO.StreamReader;

	using CVLog = com.evnero.util.CVLog;

    /// <summary>
    /// Updated to version AC3D header AC3Db
    /// </summary>
    public class AC3DLoader
    {
        public static string startPath = "Assets";
        private string modelName = "model";
        /// <summary>
        /// Shared by every loader instance; vertex and location coordinates are multiplied by it as
        /// they are read, so changing it after a load does not rescale objects already built.
        /// </summary>
        private static float _scale = 1f;

        public static bool assetFlag;
        /// <summary>
        /// When true, load asks the world object to preload its textures; a failure there is only
        /// logged and the model is still returned.
        /// </summary>
        public bool preloadTextures = true;

        /// <summary>
        /// Reader, model and texture folder of the current load; each call to load overwrites them.
        /// </summary>
        private StreamReader reader;
        private AC3DModel model;
        private string texturePath;

        public AC3DLoader()
        {
        }

        /// <returns> The loaded model or null </returns>
        public virtual AC3DModel load(string modelFilename)
        {
            // Any exception from here on, including format errors thrown by the helper methods, is
            // caught below and turns into a null result with the reader closed.
            try
            {
                CVLog.log("AC3D Loader version 1.0.0  4/30/2012");
                // The last forward slash is used if there is one, otherwise the last backslash, as
                // the split between folder and file name.
                int k = modelFilename.LastIndexOf("\\");
                int k2 = modelFilename.LastIndexOf("/");
                texturePath = "";
                if (k2 >= 0)
                {
                    k = k2;
                }
                // For "models/ship.ac" the texture path becomes "models" and the model name
                // "ship", because the last three characters are cut off as the extension; a bare
                // "ship.ac" also gives "ship" with an empty texture path.
                if (k >= 0)
                {
                    texturePath = modelFilename.Substring(0, k);
                    // A path ending in a separator leaves modelName at its previous value.
                    if (modelFilename.Length > k + 1)
                    {
                        modelName = modelFilename.Substring(k + 1);
                        modelName = modelName.Substring(0, modelName.Length - 3);
                    }
                }
                else
                {
                    modelName = modelFilename.Substring(0, modelFilename.Length - 3);
                }
                CVLog.log("Load file=" + modelFilename + " texturePath=" + texturePath + " modelName=" + modelName);
                string line = "";
                // The reader is closed on every return path, including the exception handler.
                reader = new StreamReader(modelFilename);
                int materialIndex = 0;
                model = new AC3DModel(texturePath);
                model.modelName = modelName;
                // Reads only the first line; an empty file yields a null header, and an empty
                // model is returned rather than null.
                AC3DHeader header = loadHeader();
                if (header == null)
                {
                    reader.Close();
                    return model;
                }
                model.header = header;

                int lineNum = 0;

                // Dispatches on the first word of each top-level line and skips lines starting
                // with anything else; each OBJECT call consumes that object's whole subtree from
                // the reader before this loop resumes.
                while (line != null)
                {
                    line = reader.ReadLine();
                    if (line != null)
                    {
                        lineNum++;
                        string token = (new StringTokenizer(line, " ")).nextToken();

                        if (token.Equals("MATERIAL"))
                        {
                            // Materials get indexes 0, 1, 2 and so on in the order they appear in
                            // the file.
                            model.addMaterial(loadMaterial(line, materialIndex++));
                        }
                        else if (token.Equals("OBJECT"))
                        {
                            AC3DObject curObject = loadObject(line, reader);
                            // Only a world object (type 0) becomes the model root, and
                            // adjustVertices and organizeSurfaces run on it only after its whole
                            // tree is parsed. Any other top-level object is logged and dropped,
                            // and a later world object replaces an earlier one.
                            if (curObject.type == 0)
                            {
                                curObject.parent = null;
                                curObject.adjustVertices();
                                curObject.organizeSurfaces();
                                try
                                {
                                    if (preloadTextures)
                                        curObject.preloadTextures();
                                }
                                catch (Exception ex)
                                {
                                    CVLog.log("AC3DLoader:load:preloadTextures exception=" + ex);
                                }
                                model.worldObject = curObject;
                            }
                            else
                            {
                                CVLog.log("AC3DLoader:load: Object before world object, object name=" + curObject.name);
                            }
                        }
                    }
                    else
                    {
                        // Reached once, at end of file; the outer while condition then ends the
                        // loop.
                        CVLog.log("AC3DLoader: load: model loaded: " + modelFilename);
                    }
                }

                reader.Close();
                return model;
            }
            catch (Exception ex)
            {
                CVLog.log("AC3DLoader:load:Exception " + ex);
                CVLog.log(ex.ToString());
                CVLog.log(ex.StackTrace);
                if (reader != null)
                {
                    reader.Close();
                }
                // A partly built model is discarded, so the caller gets null for any failure after
                // the header has been read.
                return null;
            }
        }


        /// <summary>
        /// Reads the first line as four type characters followed by a hexadecimal version: "AC3Db"
        /// gives type "AC3D" and version 11. A suffix that does not parse leaves the version at 1.
        /// A line shorter than four characters throws from Substring, and a wrong prefix throws
        /// FileFormatException; load turns both into a null result.
        /// </summary>
        private AC3DHeader loadHeader()
        {
            string headerLine = reader.ReadLine();
            if (headerLine == null)
            {
                return null;
            }
            string filetype = headerLine.Substring(0, 4);
            string @fixed = headerLine.Substring(4);
            int num = 1;
            try
            {
                num = System.Convert.ToInt32(@fixed, 16);
            }
            catch (Exception)
            {
            }
            if (!(headerLine.Substring(0, 4)).Equals("AC3D"))
            {
                Console.WriteLine("AC3DLoader:load: File is not an AC3D file");
                Console.WriteLine("AC3DLoader:load: Header read: " + headerLine);
                throw new FileFormatException("AC3DLoader:load: File is not an AC3D file");
            }
            Console.WriteLine("Found AC3D file of format version " + num);
            return new AC3DHeader(filetype, num);
        }

        /// <summary>
        /// Expects one MATERIAL line of labelled values in fixed order: rgb, amb, emis and spec
        /// with three numbers each, then shi and trans. Each label is skipped by an unused
        /// nextToken, and numbers parse with the invariant culture so a dot is the decimal
        /// separator in any locale. Example: MATERIAL "red" rgb 1 0 0 amb 0.2 0.2 0.2 emis 0 0 0
        /// spec 0.5 0.5 0.5 shi 10 trans 0.25 gives colour (1, 0, 0), shininess 10 and translucency
        /// 0.25.
        /// </summary>
        public virtual AC3DMaterial loadMaterial(string data, int materialIndex)
        {
            string name;
            Color colour, ambient, emissive, specular;
            float shininess, r, g, b, translucency;
            StringTokenizer tokens = null;
            // A quoted name may contain spaces: it is taken between the first two quotes, and
            // tokenizing restarts after the last quote, where the first token is the rgb label.
            if ((data.IndexOf("\"")) >= 0)
            {
                name = data.Substring(data.IndexOf("\"") + 1);
                name = name.Substring(0, name.IndexOf("\""));
                data = data.Substring(data.LastIndexOf("\"") + 1);
                tokens = new StringTokenizer(data, " ");
                tokens.nextToken();
            }
            else
            {
                // Without quotes the name is the single word after MATERIAL, and the rgb label
                // that follows it is skipped.
                tokens = new StringTokenizer(data, " ");
                tokens.nextToken();
                name = tokens.nextToken();
                tokens.nextToken();
            }
            r = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            g = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            b = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            colour = new Color(r, g, b);

            tokens.nextToken();
            r = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            g = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            b = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            ambient = new Color(r, g, b);

            tokens.nextToken();
            r = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            g = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            b = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            emissive = new Color(r, g, b);

            tokens.nextToken();
            r = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            g = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            b = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
            specular = new Color(r, g, b);

            tokens.nextToken();
            shininess = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);

            tokens.nextToken();
            translucency = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);

            return new AC3DMaterial(materialIndex, name, colour, ambient, emissive, specular, shininess, translucency);
        }

        /// <summary>
        /// Reads the next line, which must be a child's OBJECT line, and parses that object; used
        /// for each kid.
        /// </summary>
        public virtual AC3DObject loadObject(StreamReader reader)
        {
            string line = reader.ReadLine();
            return loadObject(line, reader);
        }

        public static float scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }


        /// <summary>
        /// Parses one OBJECT line plus every following property line up to and including kids, then
        /// recursively parses the children, consuming the whole subtree from reader. Properties
        /// that are absent keep their defaults: identity rotation, origin location, texture repeat
        /// 1, offset 0 and crease 45. Unknown property keywords are read and ignored.
        /// </summary>
        public virtual AC3DObject loadObject(string line, StreamReader reader)
        {
            int type;
            string name = null;
            string texture = null;
            float[] rotationData = new float[9] { 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
            float[] locationData = new float[3];
            float[][] vertices = new float[0][];
            float texrepX = 1f;
            float texrepY = 1f;
            float texoffX = 0f;
            float texoffY = 0f;
            float crease = 45f;
            AC3DObject toReturn;
            // Surfaces collected from numsurf, attached to the object after it is constructed.
            System.Collections.IList surfaces = new System.Collections.ArrayList();

            // Throws InsufficientExecutionStackException when the stack is close to exhausted, so
            // very deep kids nesting fails as an exception that load catches rather than as a
            // stack overflow.
            System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

            StringTokenizer tokens = new StringTokenizer(line, " ");

            // Skips the OBJECT keyword; the second word is the object kind.
            tokens.nextToken();
            string data;
            string token;
            token = data = tokens.nextToken();

            // Kinds map to type codes world 0, poly 1, group 2 and light 200; any other word
            // aborts the load.
            if (token.Equals("world"))
            {
                type = 0;
                name = "world";
            }
            else if (token.Equals("poly"))
            {
                type = 1;
            }
            else if (token.Equals("group"))
            {
                type = 2;
            }
            else if (token.Equals("light"))
            {
                type = 200;
            }
            else
            {
                throw new FileFormatException("Object type \"" + token + "\" is not valid");
            }

            // Each iteration reads one property line; the loop ends on the kids line, and its
            // tokenizer is kept so the child count can be read after the loop.
            while (!token.Equals("kids"))
            {
                line = reader.ReadLine();
                tokens = new StringTokenizer(line);
                token = tokens.nextToken();

                if (token.Equals("name"))
                {
                    // A quoted name keeps its spaces; the text between the first two quotes is
                    // used.
                    if (line.IndexOf("\"") >= 0)
                    {
                        name = line.Substring(line.IndexOf("\"") + 1);
                        name = name.Substring(0, name.IndexOf("\""));
                        line = line.Substring(line.LastIndexOf("\"") + 1);
                        tokens = new StringTokenizer(line, " ");
                    }
                    else
                    {
                        name = tokens.nextToken();
                    }

                    if (name == null)
                    {
                        name = "temp-name";
                    }
                }
                else if (token.Equals("data"))
                {
                    // Consumes only the single line after the data keyword, so the data payload is
                    // expected on one line.
                    line = reader.ReadLine();
                    // assume its data - don't care
                }
                else if (token.Equals("texture"))
                {
                    // Strips the first and last characters, the surrounding quotes: "wood.png"
                    // becomes wood.png.
                    texture = tokens.nextToken();
                    texture = texture.Substring(1);
                    texture = texture.Substring(0, texture.Length - 1);
                }
                else if (token.Equals("texoff"))
                {
                    texoffX = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
                    texoffY = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
                }
                else if (token.Equals("texrep"))
                {
                    texrepX = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
                    texrepY = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
                }
                else if (token.Equals("rot"))
                {
                    // Nine values fill the 3x3 matrix in the order they appear, overwriting the
                    // identity default.
                    for (int i = 0; i < 9; i++)
                    {
                        rotationData[i] = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
                    }
                }
                else if (token.Equals("loc"))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // Location is scaled like the vertices, so positions and geometry stay in
                        // proportion.
                        locationData[i] = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture) * scale;
                    }
                }
                else if (token.Equals("crease"))
                {
                    crease = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
                }
                else if (token.Equals("url"))
                {
                    Console.WriteLine("AC3DLoader:load: url tag unsuported");
                }
                else if (token.Equals("numvert"))
                {
                    int vertCount = System.Convert.ToInt32(tokens.nextToken());
                    System.Collections.Generic.List<float[]> vertexList = new System.Collections.Generic.List<float[]>();
                    for (int i = 0; i < vertCount; i++)
                    {
                        line = reader.ReadLine();
                        tokens = new StringTokenizer(line, " ");
                        float[] vertex = new float[3];
                        vertex[0] = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture) * scale;
                        vertex[1] = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture) * scale;
                        vertex[2] = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture) * scale;
                        vertexList.Add(vertex);
                    }
                    vertices = vertexList.ToArray();
                }
                else if (token.Equals("numsurf"))
                {
                    // Every surface in the block is read from the stream, but only triangles and
                    // quads are kept.
                    int numSurf = System.Convert.ToInt32(tokens.nextToken());
                    AC3DSurface surface;
                    for (int i = 0; i < numSurf; i++)
                    {
                        surface = loadSurface(reader);
                        // Decrementing both numSurf and i drops the surface but keeps the read
                        // count right: with numSurf 3, a line surface at i 0 leaves numSurf 2 and
                        // i back at 0 after the increment, so two more surfaces are read, three in
                        // all.
                        if (surface.line)
                        {
                            numSurf--;
                            i--;
                        }
                        else if (surface.vertexReferenceCount == 3)
                        {
                            surfaces.Add(surface);
                        }
                        else if (surface.vertexReferenceCount == 4)
                        {
                            // load as two triangles see: http://www.opengl.org/resources/code/samples/sig99/advanced99/notes/node61.html#IMAGE1135
                            AC3DSurface surface2 = surface.copy;
                            // Splits the quad along the diagonal from its first to its third
                            // corner: references 5 6 7 8 become triangles 5 6 7 and 5 7 8, and
                            // each corner keeps its own texture coordinates.
                            int[] newSurfVerts = new int[3];
                            float[][] newTextCoords = RectangularArrays.ReturnRectangularFloatArray(3, 2);

                            newSurfVerts[0] = surface.surfVerts[0];
                            newSurfVerts[1] = surface.surfVerts[1];
                            newSurfVerts[2] = surface.surfVerts[2];
                            newTextCoords[0][0] = surface.textCoords[0][0];
                            newTextCoords[0][1] = surface.textCoords[0][1];
                            newTextCoords[1][0] = surface.textCoords[1][0];
                            newTextCoords[1][1] = surface.textCoords[1][1];
                            newTextCoords[2][0] = surface.textCoords[2][0];
                            newTextCoords[2][1] = surface.textCoords[2][1];

                            // Fresh arrays are assigned here and again below, so the two triangles
                            // never share their index or texture coordinate arrays.
                            surface2.surfVerts = newSurfVerts;
                            surface2.textCoords = newTextCoords;

                            newSurfVerts = new int[3];
                            newTextCoords = RectangularArrays.ReturnRectangularFloatArray(3, 2);

                            newSurfVerts[0] = surface.surfVerts[0];
                            newSurfVerts[1] = surface.surfVerts[2];
                            newSurfVerts[2] = surface.surfVerts[3];
                            newTextCoords[0][0] = surface.textCoords[0][0];
                            newTextCoords[0][1] = surface.textCoords[0][1];
                            newTextCoords[1][0] = surface.textCoords[2][0];
                            newTextCoords[1][1] = surface.textCoords[2][1];
                            newTextCoords[2][0] = surface.textCoords[3][0];
                            newTextCoords[2][1] = surface.textCoords[3][1];

                            // The original surface object is reused as the second triangle.
                            surface.surfVerts = newSurfVerts;
                            surface.textCoords = newTextCoords;


                            // The first triangle is added before the second, keeping the quad's
                            // corner order in the list.
                            surfaces.Add(surface2);
                            surfaces.Add(surface);
                        }
                        else
                        {
                            // Polygons with fewer than three or more than four references are
                            // dropped the same way as lines.
                            numSurf--;
                            i--;
                        }
                    }
                }
            }

            // Mirrors the object across the z axis: location z and the last three rotation values
            // are negated.
            if (AC3DModel.convertLeftHanded)
            {
                locationData[2] = -locationData[2];
                rotationData[6] = -rotationData[6];
                rotationData[7] = -rotationData[7];
                rotationData[8] = -rotationData[8];
            }
            // Vertices and transforms are stored as parsed; the surfaces are added afterwards one
            // by one.
            toReturn = new AC3DObject(type, name, texture, texturePath, rotationData, locationData, vertices, texrepX, texrepY, texoffX, texoffY, crease);
            System.Collections.IEnumerator iter = surfaces.GetEnumerator();
            while (iter.MoveNext())
            {
                if (AC3DModel.convertLeftHanded)
                {
                    // Swapping the first two corners reverses each triangle's winding, so 5 6 7
                    // becomes 6 5 7, which keeps faces turned the right way after the z mirror;
                    // the texture coordinates move with their corners.
                    int temp = ((AC3DSurface)iter.Current).surfVerts[0];
                    ((AC3DSurface)iter.Current).surfVerts[0] = ((AC3DSurface)iter.Current).surfVerts[1];
                    ((AC3DSurface)iter.Current).surfVerts[1] = temp;
                    float tempTOne = ((AC3DSurface)iter.Current).textCoords[0][0];
                    float tempTTwo = ((AC3DSurface)iter.Current).textCoords[0][1];
                    ((AC3DSurface)iter.Current).textCoords[0][0] = ((AC3DSurface)iter.Current).textCoords[1][0];
                    ((AC3DSurface)iter.Current).textCoords[0][1] = ((AC3DSurface)iter.Current).textCoords[1][1];
                    ((AC3DSurface)iter.Current).textCoords[1][0] = tempTOne;
                    ((AC3DSurface)iter.Current).textCoords[1][1] = tempTTwo;
                }
                toReturn.addSurface((AC3DSurface)iter.Current);
            }

            if (type == 0)
            {
                //world
                name = "world";
                // The world root has no parent.
                toReturn.parent = null;
            }

            // tokens still holds the kids line from the loop, so the next token is the child
            // count; 0 means a leaf.
            if (token.Equals("kids"))
            {
                int kids = System.Convert.ToInt32(tokens.nextToken());
                AC3DObject kid;
                for (int i = 0; i < kids; i++)
                {
                    // Each child is parsed recursively from the next line onward and added in file
                    // order.
                    kid = loadObject(reader);
                    toReturn.addObject(kid);
                }
            }
            else
            {
                throw new FileFormatException("\"" + token + "\" found where only a 'kids' should be");
            }
            return toReturn;
        }

        /// <summary>
        /// Reads one surface block: a SURF line with hex flags, an optional mat line, a refs line,
        /// then one line per reference holding a vertex index and a u v texture coordinate. For
        /// SURF 0x30 the flags are 48, so the type is 0 (polygon), fill is true from bit 5, and the
        /// surface is not a line.
        /// </summary>
        public virtual AC3DSurface loadSurface(StreamReader reader)
        {
            int surfType;
            int flags;
            bool fill;
            bool isLine;
            // Stays -1 when the surface has no mat line.
            int material = -1;
            int[] surfVerts;
            float[][] textCoords;
            string token;

            string data = reader.ReadLine();
            StringTokenizer tokens = new StringTokenizer(data, " ");

            tokens.nextToken();
            // Substring(2) drops the 0x prefix before the base-16 parse.
            flags = System.Convert.ToInt32(tokens.nextToken().Substring(2), 16);

            surfType = flags & 0xf;
            fill = ((flags >> 5) & 1) == 1;
            isLine = surfType != 0; // the low four bits are the type: 0 polygon, 1 closed line, 2 line; 0x10 is shading

            data = reader.ReadLine();
            tokens = new StringTokenizer(data, " ");

            token = tokens.nextToken();
            // With a mat line present, the refs line is the one after it; either way token ends on
            // the refs keyword, and the next token is the count.
            if (token.Equals("mat"))
            {
                material = System.Convert.ToInt32(tokens.nextToken());
                data = reader.ReadLine();
                tokens = new StringTokenizer(data, " ");
                // reads next line
                token = tokens.nextToken();
            }
            // should have a refs (ive not seen one without)
            int numRefs = System.Convert.ToInt32(tokens.nextToken());

            System.Collections.Generic.List<int> surfVertList = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<float[]> textCoordList = new System.Collections.Generic.List<float[]>();

            // Reference indexes point into the owning object's vertex array and are kept in the
            // order read, which sets the winding.
            for (int r = 0; r < numRefs; r++)
            {
                data = reader.ReadLine();
                tokens = new StringTokenizer(data, " ");
                token = tokens.nextToken();
                int index = System.Convert.ToInt32(token);
                surfVertList.Add(index);
                float[] textCoord = new float[2];
                textCoord[0] = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
                textCoord[1] = System.Convert.ToSingle(tokens.nextToken(), CultureInfo.InvariantCulture);
                textCoordList.Add(textCoord);
            }

            surfVerts = surfVertList.ToArray();
            textCoords = textCoordList.ToArray();

            return new AC3DSurface(surfType, fill, isLine, material, surfVerts, textCoords);
        }
    }

    /// <summary>
    /// Allocates a jagged array of Size1 rows, each a zero-filled float array of length Size2; the
    /// quad split uses it for 3 x 2 texture coordinates.
    /// </summary>
    internal static class RectangularArrays
    {
        internal static float[][] ReturnRectangularFloatArray(int Size1, int Size2)
        {
            float[][] Array = new float[Size1][];
            for (int Array1 = 0; Array1 < Size1; Array1++)
            {
                Array[Array1] = new float[Size2];
            }

            return Array;
        }
    }
}

/*
 * Fits primitive colliders to every mesh in a transform hierarchy. addColliders visits children
 * before their parent and, for each node, merges duplicate vertex positions with cleanMesh and
 * then calls createColFromBlob. That method adds a SphereCollider when the mesh bounds are nearly
 * cubic. Otherwise it finds an oriented frame from the mesh's longest span, rewrites the vertices
 * into that frame and, in the box case, moves and turns the transform by the frame so the object
 * keeps its place. The X1..Z2 segments keep the last computed axes for debug drawing, and
 * cgPointCount carries findCG's match count back to its caller.
 */
using System;
using System.Collections;
using UnityEngine;

public class CreateCollider{
    public Vector3 X1;
    public Vector3 X2;
    public Vector3 Y1;
    public Vector3 Y2;
    public Vector3 Z1;
    public Vector3 Z2;

    Vector3 X;
    Vector3 Y;
    Vector3 Z;
    Vector3 O;

    int cgPointCount;

    void Update() {
        Debug.DrawLine(Z1, Z2, Color.blue);
        Debug.DrawLine(Y1, Y2, Color.yellow);
        Debug.DrawLine(X1, X2,Color.red);
    }

    public void addColliders(Transform t){
      for (int i = 0; i < t.childCount; i++) {
        addColliders(t.GetChild(i));
      }
        cleanMesh(t);
        int  vc0=getVertCount(t);
        int  vc1=0;
      createColFromBlob(t);
    }
    public void cleanMesh(Transform t){
        // Get vertices and polygons from selected object:
        MeshFilter mf=t.gameObject.GetComponent<MeshFilter>();
        if(mf==null) return;
        // Reading MeshFilter.mesh gives this object its own mesh instance, so merging does not
        // alter other objects sharing the asset.
        Mesh m=mf.mesh;
        if(m==null) return;
        Hashtable WorldTable = new Hashtable();
        Hashtable LocalTable = new Hashtable();
        Vector3[] _vertices = m.vertices;
        // Store vertices and their local indices in hashtable:
        for (int i=0; i < _vertices.Length; i++) {
            // Vertices are keyed by the text of their coordinates, so only exactly equal positions
            // merge; a cube stored as 24 face vertices shrinks to 8.
            WorldTable[_vertices[i].x.ToString() + " " +_vertices[i].y.ToString() + " " +_vertices[i].z.ToString()] = _vertices[i];
            LocalTable[string.Empty+i] = _vertices[i];
        }

        // Skip this object if nothing to do:
        if (WorldTable.Count == _vertices.Length) {
            return;
        }

        // Collect the unique vertices in a new array:
        Vector3[] _newVertices;
        {
            ArrayList l =new ArrayList(WorldTable.Values);
            _newVertices = new Vector3[l.Count];
            for (int i = 0; i < _newVertices.Length; i++) {
                _newVertices[i] = (Vector3)l[i];
            }
        }

        // Re-store vertices with NEW indices in the hashtable:
        WorldTable.Clear();
        for (int i = 0; i < _newVertices.Length; i++) {
            WorldTable[_newVertices[i].x.ToString() + " " + _newVertices[i].y.ToString() + " " + _newVertices[i].z.ToString()] = i;
        }

        // Assign new indices to all polygon of the object:
        Vector3 _index;
        int[] _triangles = m.triangles;
        for (int i = 0; i < _triangles.Length; i++) {
            _index = (Vector3)LocalTable[string.Empty+_triangles[i]];
            _triangles[i] = (int)WorldTable[_index.x.ToString() + " " + _index.y.ToString() + " " + _index.z.ToString()] ;
        }

        // Overwrite the old vertices and old triangles of the selected object:
        m.triangles = _triangles;
        // The triangles are assigned first because their new indices already fit the shorter
        // array; a vertex array smaller than the old indices would be rejected.
        m.vertices = _newVertices;
        m.RecalculateBounds();
    }
    public int getVertCount(Transform t){
        MeshFilter mf=t.gameObject.GetComponent<MeshFilter>();
        if(mf==null) return 0;
        Mesh m=mf.mesh;
        if(m==null) return 0;
        return m.vertexCount;
    }
    public void createBoxCollider(Transform t){
        MeshFilter mf=t.gameObject.GetComponent<MeshFilter>();
        if(mf==null) return;
        Mesh m=mf.mesh;
        if(m==null) return;
        m.RecalculateBounds();

        // A BoxCollider added to an object with a mesh starts sized to the mesh bounds; any zero
        // axis is raised to 0.001 so a flat mesh still gets a thin box.
        BoxCollider im=t.gameObject.AddComponent<BoxCollider>();
        Vector3 v=im.size;
        v*=1.0f;
        if(v.x<=0) v.x=0.001f;
        if(v.y<=0) v.y=0.001f;
        if(v.z<=0) v.z=0.001f;
        im.size=v;
    }
    /// <summary>
    /// Builds a frame at the first vertex in distance order from vertex 0, which is vertex 0 or one
    /// at the same spot, with edges toward the next two nearest vertices. It then bakes the inverse
    /// of that frame into the vertices, adds a BoxCollider and moves and turns the transform by the
    /// frame. Returns -1 for a missing or degenerate mesh.
    /// </summary>
    public int createColFromBox(Transform t){
        MeshFilter mf=t.gameObject.GetComponent<MeshFilter>();
        if(mf==null) return -1;
        Mesh m=mf.mesh;
        if(m==null) return -1; //OBJｵﾃﾞｰﾀ欠損
        Vector3 v3;
        v3 = new Vector3();
        if((m.vertexCount<3)) return -1; //OBJｵﾃﾞｰﾀ欠損
        int vart=m.vertices.Length;
        float[] l=new float[vart];
        int[] num=new int[vart];
        for(int i=0;i<vart;i++){
          v3 += m.vertices[i];
          l[i]=(m.vertices[i]-m.vertices[0]).magnitude;
          num[i]=i;
        }
        v3 *= 1/vart;
        float wk=0;
        int inum=0;
        // Exchange sort of the distances in ascending order, carrying vertex indices along in num;
        // cost grows with the square of the vertex count.
        for(int i=0;i<vart;i++){
          for(int j=i;j<vart;j++){
            if(l[i]>l[j]){
              wk=l[i]; l[i]=l[j]; l[j]=wk;
              inum=num[i]; num[i]=num[j]; num[j]=inum;
            }
          }
        }
        Matrix4x4 pos;
        pos = new Matrix4x4();
        Y = m.vertices[num[1]]-m.vertices[num[0]] ;
        Z = m.vertices[num[2]]-m.vertices[num[0]] ;
        Y.Normalize();
        Z.Normalize();
        X = Vector3.Cross(Y,Z);
        X.Normalize();
        Z = Vector3.Cross(Y,X);
        Z.Normalize();
        O = m.vertices[num[0]];
        X.Normalize();
        Y.Normalize();
        Z.Normalize();

X=-X;
Y=-Y;
Z=-Z;
        Vector3 wkX = X;
        X = Y; //ここ入替えてないと変な形になる
        Y = wkX;
        Z = -Z; // the swap turns the frame over; Z turns with it
        X1 = O;
        X2 = O + X;
        Y1 = O;
        Y2 = O + Y;
        Z1 = O;
        Z2 = O + Z;

        // Columns 0 to 2 hold the axes and column 3 the origin, so pos maps frame coordinates to
        // mesh-local ones and its inverse maps back.
        pos.m00=X.x;
        pos.m01=Y.x;
        pos.m02=Z.x;
        pos.m03=O.x;

        pos.m10=X.y;
        pos.m11=Y.y;
        pos.m12=Z.y;
        pos.m13=O.y;

        pos.m20=X.z;
        pos.m21=Y.z;
        pos.m22=Z.z;
        pos.m23=O.z;

        pos.m30 = 0;
        pos.m31 = 0;
        pos.m32 = 0;
        pos.m33 = 1;
        v3 = pos.GetColumn(3);
        Quaternion q;
        q=Wind.QuaternionFromMatrix(pos); // CreateCollider's own QuaternionFromMatrix loses the half turns
        Matrix4x4 invIM=pos.inverse;

        Vector3[] _vertices = m.vertices;//BAD実装ﾘｽﾄ
        for(int i=0;i<_vertices.Length;i++){
          _vertices[i]=invIM.MultiplyPoint(_vertices[i]);//BAD実装ﾘｽﾄ
          // The first transformed vertex is tested for infinity or NaN as a sign the frame could
          // not be inverted; then the mesh is left as it was and -1 is returned.
          if(i==0 && this.checkInf(_vertices[i])){
            Debug.Log("Bad Inverted matrix: "+t.name+" "+_vertices[i]);
            return -1; //BAD実装ﾘｽﾄ
          }
        }
        m.vertices=_vertices;//OBJ全ﾎﾟｲﾝﾄにﾏﾄﾘﾀｽ変換をかける
        m.RecalculateBounds();

        BoxCollider im=t.gameObject.AddComponent<BoxCollider>();//追加のみ
        v3=im.size;
        v3*=1.0f;
        if(v3.x<=0) v3.x=0.001f;
        if(v3.y<=0) v3.y=0.001f;
        if(v3.z<=0) v3.z=0.001f;
        im.size=v3;



        // pos.MultiplyPoint of the zero point is O; moving by it and turning by q puts the
        // rewritten vertices back where they were.
        t.localPosition=t.localPosition+t.localRotation*pos.MultiplyPoint(new Vector3(0.0f,0.0f,0.0f));
        t.localRotation=t.localRotation*q;

        return 0;
    }
    /// <summary>
    /// Returns 0 after adding one collider, and -1 for a missing mesh, fewer than 3 vertices or a
    /// frame that cannot be inverted.
    /// </summary>
    public int createColFromBlob(Transform t){
        MeshFilter mf=t.gameObject.GetComponent<MeshFilter>();
        if(mf==null) return -1;
        Mesh m=mf.mesh;
        if(m==null) return -1; //OBJｵﾃﾞｰﾀ欠損
        Debug.Log(t.gameObject.name+"----ms.vertexCount "+m.vertexCount);
        Vector3 v3;
        v3 = new Vector3();
        if((m.vertexCount<3)) return -1; //OBJｵﾃﾞｰﾀ欠損


        m.RecalculateBounds();
        Vector3 sz0=m.bounds.size;

        //sz++ 以下でのみsz==MashSphereが作れるように調整してある
        float ave=0.33f*(sz0.x + sz0.y +sz0.z)*0.1f;
        if(Math.Abs(sz0.x - sz0.y)<ave && Math.Abs(sz0.x - sz0.z)<ave && Math.Abs(sz0.y - sz0.z)<ave && m.vertexCount>50){
          SphereCollider im=t.gameObject.AddComponent<SphereCollider>();
          return 0;
        }

        int vart=m.vertices.Length;
        float wk=0;
        float wk1=0;
        int num=0;
        int num1=0;
        // Every vertex pair is compared to find the farthest pair, num and num1, while v3 sums the
        // vertices for the centroid; cost grows with the square of the count.
        for(int i=0;i<vart;i++){
          v3 += m.vertices[i];
          for(int j=0;j<vart;j++){
            wk1=(m.vertices[i]-m.vertices[j]).magnitude;
            if(wk1>wk){
              num=i;
              num1=j;
              wk=wk1;
            }
          }
        }
        v3 *= 1f/vart;
        // FV and TV average the vertices near each end of the longest span, and their counts are
        // kept to compare the two ends.
        Vector3 FV=findCG(m.vertices,m.vertices[num],v3);
        int fvcount=cgPointCount;
        Vector3 TV=findCG(m.vertices,m.vertices[num1],v3);
        int tvcount=cgPointCount;
        X1=FV;
        X2=TV;
        Y1=m.vertices[num];
        Y2=m.vertices[num1];


        Vector3 TVP=m.vertices[num];


        // Y runs along the span; the vertex farthest from that line becomes TVP, which sets the Z
        // direction.
        Y=FV-TV;
        TVP=FV;
        Y.Normalize();
        float wl=0;
        int tvnum=0;
        for(int j=0;j<vart;j++){
          Vector3 IP=ProjectPointOnLine(TVP,Y,m.vertices[j]);
          if(wl<(IP-m.vertices[j]).magnitude){
            wl=(IP-m.vertices[j]).magnitude;
            tvnum=j;
          }
        }
        TVP=m.vertices[tvnum];
        Y1=Vector3.zero;
        Y1=TVP;

        // When the two ends hold different numbers of vertices, TVP moves to the average of the
        // vertices around it, unless that average equals one of the end averages.
        if(fvcount!=tvcount){
          Vector3 footVec1=findCG(m.vertices,TVP,v3);
          if(footVec1==FV){
            footVec1=TVP;
          }
          if(footVec1==TV){
            footVec1=TVP;
          }
          TVP=footVec1;
          Z1=Vector3.zero;
          Z1=TVP;

        }
        Z1=TVP;
        Z2=ProjectPointOnLine(FV,Y,TVP);
        // Z is the unit perpendicular from the Y line to TVP, and X is the cross product of Y and
        // Z.
        Z=TVP-ProjectPointOnLine(FV,Y,TVP);
        Z.Normalize();
        X=Vector3.Cross(Y,Z);
        X.Normalize();

        // Within this class only createColFromBox assigns O, so when reached from addColliders it
        // stays at its zero default and the frame turns about the mesh origin.
        X1 = O;
        X2 = O + X;
        Y1 = O;
        Y2 = O + Y;
        Z1 = O;
        Z2 = O + Z;


        Matrix4x4 pos;
        pos = new Matrix4x4();

        pos.m00=X.x;
        pos.m01=Y.x;
        pos.m02=Z.x;
        pos.m03=O.x;

        pos.m10=X.y;
        pos.m11=Y.y;
        pos.m12=Z.y;
        pos.m13=O.y;

        pos.m20=X.z;
        pos.m21=Y.z;
        pos.m22=Z.z;
        pos.m23=O.z;
        pos.m30 = 0;
        pos.m31 = 0;
        pos.m32 = 0;
        pos.m33 = 1;
        v3 = pos.GetColumn(3);
        Quaternion q;
        q=Wind.QuaternionFromMatrix(pos); // CreateCollider's own QuaternionFromMatrix loses the half turns

        Matrix4x4 invIM=pos.inverse;
        Vector3[] _vertices = m.vertices;//BAD実装ﾘｽﾄ
        for(int i=0;i<_vertices.Length;i++){
          _vertices[i]=invIM.MultiplyPoint(_vertices[i]);//BAD実装ﾘｽﾄ
          if(i==0 && this.checkInf(_vertices[i])){
            Debug.Log("Bad Inverted matrix: "+t.name+" "+_vertices[i]);
            return -1; //BAD実装ﾘｽﾄ
          }
        }
        m.vertices=_vertices;//OBJ全ﾎﾟｲﾝﾄにﾏﾄﾘﾀｽ変換をかける
        m.RecalculateBounds();

        sz0=m.bounds.size;
        float ave1=0.33f*(sz0.x + sz0.y +sz0.z)*0.1f;
        // After the rewrite the bounds are checked again with no vertex minimum; a near-cubic
        // result gets a sphere at 80% of its fitted radius.
        if(Math.Abs(sz0.x - sz0.y)<ave1 && Math.Abs(sz0.x - sz0.z)<ave1 && Math.Abs(sz0.y - sz0.z)<ave1){ //円柱でも当りつく
          SphereCollider im=t.gameObject.AddComponent<SphereCollider>();
          im.radius=im.radius*0.8f;
          return 0;
        }

        {
          BoxCollider im=t.gameObject.AddComponent<BoxCollider>();
          v3=im.size;
          v3*=1.0f;
          if(v3.x<=0) v3.x=0.001f;
          if(v3.y<=0) v3.y=0.001f;
          if(v3.z<=0) v3.z=0.001f;
          im.size=v3;

          t.localPosition=t.localPosition+t.localRotation*pos.MultiplyPoint(new Vector3(0.0f,0.0f,0.0f));
          t.localRotation=t.localRotation*q;
        }
        return 0;
    }
    bool checkInf(Quaternion pos){
      bool f=false;
      if(Double.IsInfinity(pos.x)) f=true;
      if(Double.IsInfinity(pos.y)) f=true;
      if(Double.IsInfinity(pos.z)) f=true;
      if(Double.IsInfinity(pos.w)) f=true;
      if(Double.IsNaN(pos.x)) f=true;
      if(Double.IsNaN(pos.y)) f=true;
      if(Double.IsNaN(pos.z)) f=true;
      if(Double.IsNaN(pos.w)) f=true;
      return f;
    }
    bool checkInf(Vector3 pos){
      if(Double.IsInfinity(pos.x)) return true;
      if(Double.IsInfinity(pos.y)) return true;
      if(Double.IsInfinity(pos.z)) return true;
      if(Double.IsNaN(pos.x)) return true;
      if(Double.IsNaN(pos.y)) return true;
      if(Double.IsNaN(pos.z)) return true;
      return false;
    }
    /// <summary>
    /// Averages the vertices lying closer to fv than tv is, stores how many matched in
    /// cgPointCount, and returns fv when none do. With fv at the origin, tv at (2,0,0) and vertices
    /// at (0,0,0), (1,0,0) and (3,0,0), two match and the result is (0.5,0,0).
    /// </summary>
    Vector3 findCG(Vector3[] v,Vector3 fv,Vector3 tv){
      int num=v.Length;
      float wk=0;
      float lg=(fv-tv).magnitude;
      int j=0;
      cgPointCount=0;
      Vector3 v3;
      v3 = new Vector3();
      for(int i=0;i<num;i++){
        wk=(v[i]-fv).magnitude;
        if(wk<lg){
          v3 += (v[i] - tv);
          j++;
        }
      }
      cgPointCount=j;
      if(j==0) return fv;
      v3 *= 1f/j;
      return v3+tv;
    }
    /// <summary>
    /// Returns the foot of the perpendicular from point onto the line; lineVec must be unit length.
    /// Projecting (3,4,0) onto the x axis through the origin gives (3,0,0).
    /// </summary>
    public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point) {
        //get vector from point on line to point in space
        Vector3 linePointToPoint = point - linePoint;

        float t = Vector3.Dot(linePointToPoint, lineVec);

        return linePoint + lineVec * t;
    }
    /// <summary>
    /// Reads a rotation from the upper 3x3 of m, taking magnitudes from the diagonal and the signs
    /// of x, y and z from off-diagonal differences; w is never negative.
    /// </summary>
    public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
    {
        Quaternion q=new Quaternion();
        q.w = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] + m[1,1] + m[2,2] ) ) / 2;
        q.x = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] - m[1,1] - m[2,2] ) ) / 2;
        q.y = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] + m[1,1] - m[2,2] ) ) / 2;
        q.z = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] - m[1,1] + m[2,2] ) ) / 2;
        q.x *= Mathf.Sign( q.x * ( m[2,1] - m[1,2] ) );
        q.y *= Mathf.Sign( q.y * ( m[0,2] - m[2,0] ) );
        q.z *= Mathf.Sign( q.z * ( m[1,0] - m[0,1] ) );
       return q;
    }
}

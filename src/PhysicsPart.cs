/*
 * Base component for vehicle parts: it holds a parameter record, a model context, a debug level,
 * and name and type strings that control lookups compare. As a control source it reports zero
 * channels and returns zero on every channel.
 */
using UnityEngine;

public class  PhysicsPart : MonoBehaviour, ControlDataInterface {

	public float getNumberOfChannels() { 
		return 0;
	}
	public float getControlData(float channel) {
		return 0;
	}

	public float transformType {
		get { return transformType_; }
		set { transformType_ = value;  }
	}

	public ParamsRecord pr {
		get { return pr_; }
		set { pr_ = value;  }
	}

	private float transformType_;
	private ParamsRecord pr_;

	public ModelControl mctx {
		get { return mctx_; }
		set { mctx_ = value;  }
	}

	private ModelControl mctx_;

	public float debug {
	get { return debug_; }
	set { debug_=value; }
	}

	public string name {
	get { return name_; }
	set { name_=value; }
	}

	public string type {
		get { return type_; }
		set { type_=value; }
	}

private float debug_;

private string name_=string.Empty;

private string type_=string.Empty;

}

// Namespaces that the program imports but whose members it does not use: declared here, in the
// program, since an empty namespace does not pass from one assembly to another.
namespace ASM970.Lib.Resource { }
namespace ASM970.Lib.ipropsapi { }
namespace ASM970.Lib.Logic.Common { }
namespace ASM970.Lib.SoundControl { }
namespace ASM970.Lib.FireReport { }

namespace ASM970.control.GUI.FMPanel.Genetec { }
